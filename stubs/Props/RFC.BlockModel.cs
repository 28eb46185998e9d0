// Stand-in for the outside library namespace RFC.BlockModel: a plain replacement written from its callers in src/.

using System;

namespace RFC.BlockModel
{
    public partial class BlockModelNew
    {
    }

    public partial class BlockModelDataType<T>
    {
    }

    public partial interface IContineousNumericValueHavingBlockModelQuery
    {
    }

    public partial class StatsHavingBlockModelDataTypeTest
    {
    }

    public partial class BlockModelParameters
    {
    }

}
