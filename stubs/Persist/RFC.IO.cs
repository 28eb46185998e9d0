// Stand-in for the outside library namespace RFC.IO: a plain replacement written from its callers in src/.

using System;

namespace RFC.IO
{
    public partial class Archiver
    {
    }

}
