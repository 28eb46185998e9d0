// Stand-in for the framework's info-file settings in namespace RFC.InfoFile.

namespace RFC.InfoFile
{
    /// <summary>Size of labels drawn in the view.</summary>
    public enum FontSizeType
    {
        Normal,
    }
}
