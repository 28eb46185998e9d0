namespace Slide3
{
    /// <summary>
    /// Surface interpolation methods of the 2-D program. Saved files store each as the integer of
    /// the conversion tables in Persister (PARABOLIC = 0 ... TWENTY_ONE_CP_BEZIER_SIDES_EQUAL = 8).
    /// </summary>
    public enum SurfaceInterpolationSlideMethod
    {
        PARABOLIC,
        RATIONAL_ORDER_2,
        RATIONAL_ORDER_2_AND_3,
        RATIONAL_ORDER_3,
        BETA,
        EIGHT_CP_BEZIER,
        FOURTEEN_CP_BEZIER,
        SEVENTEEN_CP_BEZIER,
        TWENTY_ONE_CP_BEZIER_SIDES_EQUAL
    }
}
