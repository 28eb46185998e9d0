// Stand-in for the outside library namespace CM2Util: a plain replacement written from its callers in src/.

using System;

namespace CM2Util
{
    public static partial class Boolean
    {
    }

}
