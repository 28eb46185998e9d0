namespace Slide3
{
    public class SurfaceResults
    {
    }
}
