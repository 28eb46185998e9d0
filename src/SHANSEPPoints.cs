namespace Slide3
{
    public enum eStressHistoryType
    {
    }

    public enum eStressHistoryTypeMethod
    {
    }

    public class SHANSEPPoints
    {
    }
}
