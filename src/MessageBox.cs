using RFC;

namespace Slide3
{
    /// <summary>
    /// Has no members; inside Slide3 it hides System.Windows.MessageBox when that is not fully
    /// qualified.
    /// </summary>
    class MessageBox
    {
    }
}
