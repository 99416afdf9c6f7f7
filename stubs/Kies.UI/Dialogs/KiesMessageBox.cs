// Stand-in for the host UI library's message box (Kies.UI.Dialogs.KiesMessageBox), shown through System.Windows.MessageBox.
using System.Windows;

namespace Kies.UI.Dialogs
{
    public static class KiesMessageBox
    {
        public static MessageBoxResult Show(string message)
        {
            return MessageBox.Show(message);
        }

        public static MessageBoxResult Show(string message, string caption)
        {
            return MessageBox.Show(message, caption);
        }

        public static MessageBoxResult Show(string message, string caption, MessageBoxButton button)
        {
            return MessageBox.Show(message, caption, button);
        }

        public static MessageBoxResult Show(Window owner, string message, string caption)
        {
            return MessageBox.Show(owner, message, caption);
        }
    }
}
