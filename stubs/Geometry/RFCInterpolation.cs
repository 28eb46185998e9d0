// Stand-in for the outside library namespace RFCInterpolation: a plain replacement written from its callers in src/.

using System;

namespace RFCInterpolation
{
    public partial class Interpolator
    {
    }

    public enum Plane2DType
    {
    }

}
