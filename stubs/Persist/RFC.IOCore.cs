// Stand-in for the outside library namespace RFC.IOCore: a plain replacement written from its callers in src/.

using System;

namespace RFC.IOCore
{
    public partial class Persister
    {
    }

}
