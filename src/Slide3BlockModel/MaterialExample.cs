using System.Collections.Generic;
using System.Linq;
using RFC.BlockModel;
using RFC.BlockModel.DataTypeNameSet;

namespace Slide3BlockModel
{
    /// <summary>
    /// The material ID of each block.
    /// </summary>
    public class MaterialExample : BlockModelDataType<string>
    {
        public MaterialExample(DataTypeName name)
            : base(name)
        {
        }

        /// <summary>
        /// Each material ID once, in block index order of first use.
        /// </summary>
        public IEnumerable<string> GetAllValueOptions()
        {
            return Values.OrderBy(block => block.Key).Select(block => block.Value).Distinct().ToList();
        }
    }
}
