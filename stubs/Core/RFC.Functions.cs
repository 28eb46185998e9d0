// Stand-in for the outside library namespace RFC.Functions: a plain replacement written from its callers in src/.

using System;

namespace RFC.Functions
{
    public partial class SystemFunctions
    {
    }

}
