using System.Windows;

namespace Slide3
{
    /// <summary>
    /// Shows messages to the user through System.Windows.MessageBox. Inside Slide3 this class
    /// hides the WPF one, so callers that write MessageBox.Show come here.
    /// </summary>
    static class MessageBox
    {
        public static MessageBoxResult Show(string text)
        {
            return System.Windows.MessageBox.Show(text);
        }

        public static MessageBoxResult Show(string text, string caption)
        {
            return System.Windows.MessageBox.Show(text, caption);
        }

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(text, caption, button, icon);
        }
    }
}
