// Stand-in for the outside library namespace RFC.PropertyDefinitions: a plain replacement written from its callers in src/.

using System;

namespace RFC.PropertyDefinitions
{
    public partial class DynamicProperty<T>
    {
    }

    public partial class StandardProvider<T> : DataProvider<T>
    {
    }

    public abstract partial class DataProvider<T>
    {
    }

    public abstract partial class MetaData
    {
    }

    public partial interface IBlockModelExistsMeat
    {
    }

    public partial interface IStringProvidingDataProvider
    {
    }

    public partial class BlockModelParamExistsMeta : MetaData
    {
    }

    public partial class UseBlockModelParamMeta : MetaData
    {
    }

}
