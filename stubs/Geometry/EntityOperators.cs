// Stand-in for the outside library namespace EntityOperators: a plain replacement written from its callers in src/.

using System;

namespace EntityOperators
{
    public partial class Point3DComparer
    {
    }

}
