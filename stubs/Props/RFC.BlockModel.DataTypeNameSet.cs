// Stand-in for the outside library namespace RFC.BlockModel.DataTypeNameSet: a plain replacement written from its callers in src/.

using System;

namespace RFC.BlockModel.DataTypeNameSet
{
    public partial class DataTypeName
    {
    }

}
