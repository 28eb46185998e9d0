// Stand-in for the framework's CSV export interfaces (namespace RFC.IO.CSV).

namespace RFC.IO.CSV
{
    /// <summary>A point type whose values can be exported to a CSV file.</summary>
    public partial interface IExportablePoint
    {
    }

    /// <summary>A class whose data can be exported to a CSV file.</summary>
    public partial interface IExportableClass
    {
    }
}
