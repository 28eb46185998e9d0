using System.Linq;
using RFC.BlockModel;
using RFC.BlockModel.DataTypeNameSet;

namespace Slide3BlockModel
{
    /// <summary>
    /// A numeric value per block, such as cohesion, with the statistics the strength providers
    /// show. Each statistic is 0 when no block has a value.
    /// </summary>
    public class StatsHavingBlockModelDataTypeTest : BlockModelDataType<double>, IContineousNumericValueHavingBlockModelQuery
    {
        public StatsHavingBlockModelDataTypeTest(DataTypeName name)
            : base(name)
        {
        }

        public double mean()
        {
            return Values.Count == 0 ? 0 : Values.Values.Average();
        }

        public double min()
        {
            return Values.Count == 0 ? 0 : Values.Values.Min();
        }

        public double max()
        {
            return Values.Count == 0 ? 0 : Values.Values.Max();
        }
    }
}
