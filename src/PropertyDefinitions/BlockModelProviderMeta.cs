/*
 * Adapts block model queries to property definitions. BlockModelProviderMeta reports whether a
 * block model exists by calling the supplied getter on every access. BlockModelDataProvider reads
 * min, max and mean from its query on each call and uses the mean as its default value.
 */
using RFC.BlockModel;
using RFC.PropertyDefinitions;
using System;

namespace Slide3.PropertyDefinitions
{
    public class BlockModelProviderMeta : MetaData, IBlockModelExistsMeat
    {
        public Func<BlockModelDataType<double>> GetBlockModelDataType;

        public BlockModelProviderMeta(Func<BlockModelDataType<double>> GetBlockModelDataType)
        {
            this.GetBlockModelDataType = GetBlockModelDataType;
        }

        /// <summary>
        /// A null result from the getter means no block model exists.
        /// </summary>
        public bool blockModelExists => GetBlockModelDataType() != null;

    }

    public class BlockModelDataProvider : DataProvider<double>, IStringProvidingDataProvider
    {
        IContineousNumericValueHavingBlockModelQuery DataType;

        public BlockModelDataProvider(IContineousNumericValueHavingBlockModelQuery DataType)
        {
            this.DataType = DataType;
        }

        public override double GetUnderDefaultContext()
        {
            return Mean;
        }

        /// <summary>
        /// The "0.#" format keeps at most one decimal, so 12.34 shows as "12.3" and 5 shows as "5".
        /// </summary>
        public string BlockParameterInfoString => String.Format("Min: {0}, Max: {1}, Mean: {2}", Min.ToString("0.#"), Max.ToString("0.#"), Mean.ToString("0.#"));

        public double Mean => DataType.mean();

        public double Min => DataType.min();

        public double Max => DataType.max();

        public string InfoString => BlockParameterInfoString;
    }
}
