// Stand-in for the outside library namespace RFC (small helpers of boundary-condition geometry and colours): a plain replacement written from its callers in src/.

using System;

namespace RFC
{
    /// <summary>Angle helpers of the boundary-condition geometry.</summary>
    public static partial class BCGeometry
    {
        public static double ConvertToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }
    }

    /// <summary>Conversions between the colour types of the views and of the drawing layer.</summary>
    public static partial class ColourManagement
    {
        public static System.Drawing.Color ConvertColour(System.Windows.Media.Color colour)
        {
            return System.Drawing.Color.FromArgb(colour.A, colour.R, colour.G, colour.B);
        }
    }
}
