namespace Slide3BlockModel
{
    public static class FileWriterHelper
    {
    }
}
