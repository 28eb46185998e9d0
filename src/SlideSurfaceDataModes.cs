namespace Slide3
{
    /// <summary>
    /// The data mode written after each surface number in a 2-D result file ("* surface#,data mode
    /// (0=max,1=min)"): 0 when the surface's data and coordinates follow, 1 when only its circle
    /// centre is given and the surfaces are rebuilt from it.
    /// </summary>
    public static class SlideSurfaceDataModes
    {
        public const int FROM_DATA_FILE = 0;
        public const int CIRCULAR_CENTER = 1;
    }
}
