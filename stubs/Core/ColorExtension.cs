// Stand-in for the framework's colour helpers in namespace RFC.

namespace RFC
{
    /// <summary>Conversions between drawing and media colours.</summary>
    public static partial class ColorExtension
    {
        /// <summary>The media colour with the same A, R, G, B.</summary>
        public static System.Windows.Media.Color ToMediaColor(this System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
