// Stand-in for the outside library namespace RFC.InfoFile: a plain replacement written from its callers in src/.

using System;

namespace RFC.InfoFile
{
    public enum FontSizeType
    {
    }

}
