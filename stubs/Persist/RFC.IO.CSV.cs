// Stand-in for the outside library namespace RFC.IO.CSV: a plain replacement written from its callers in src/.

using System;

namespace RFC.IO.CSV
{
    public partial interface IExportablePoint
    {
    }

    public partial interface IExportableClass
    {
    }

}
