// Stand-in for the host UI library's popup frame (Kies.UI.Dialogs): hosts a popup's content in a modal window.
using System.Windows;
using System.Windows.Media;

namespace Kies.UI.Dialogs
{
    public delegate void Close();

    public delegate void SetTitle(string title);

    public interface IPopupFrame
    {
        event Close Closed;
        void Close();
        bool DialogResult { get; set; }
        event SetTitle TitleChange;
        void SetTitle(string title);
    }

    public struct DialogSize
    {
        public Rect MaxRect;
        public Rect NormalRect;
        public Rect MinRect;
    }

    public static class KiesPopupFrame
    {
        public static bool Show(Window owner, IPopupFrame content, string title)
        {
            return Show(owner, content, title, false, false, false, false, null, false, true, true, new DialogSize());
        }

        /// <summary>
        /// Shows the content in a modal window owned by owner until the content raises Closed or the
        /// user closes the window, and returns the content's DialogResult. Without sizeToContent
        /// the window takes its normal, minimum and maximum sizes from size.
        /// </summary>
        public static bool Show(Window owner, IPopupFrame content, string title, bool resizable, bool minimizable, bool resizeGrip, bool topmost,
            ImageSource icon, bool showInTaskbar, bool sizeToContent, bool centerOwner, DialogSize size)
        {
            Window window = new Window();
            window.Owner = owner;
            window.Title = title;
            window.Icon = icon;
            window.Topmost = topmost;
            window.ShowInTaskbar = showInTaskbar;
            window.WindowStartupLocation = centerOwner ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            if (resizable)
            {
                window.ResizeMode = resizeGrip ? ResizeMode.CanResizeWithGrip : ResizeMode.CanResize;
            }
            else
            {
                window.ResizeMode = minimizable ? ResizeMode.CanMinimize : ResizeMode.NoResize;
            }
            if (sizeToContent)
            {
                window.SizeToContent = SizeToContent.WidthAndHeight;
            }
            else
            {
                window.Width = size.NormalRect.Width;
                window.Height = size.NormalRect.Height;
                window.MinWidth = size.MinRect.Width;
                window.MinHeight = size.MinRect.Height;
                window.MaxWidth = size.MaxRect.Width;
                window.MaxHeight = size.MaxRect.Height;
            }
            window.Content = content;

            Close onClosed = window.Close;
            SetTitle onTitleChange = t => window.Title = t;
            content.Closed += onClosed;
            content.TitleChange += onTitleChange;
            window.ShowDialog();
            content.Closed -= onClosed;
            content.TitleChange -= onTitleChange;
            window.Content = null;
            return content.DialogResult;
        }
    }
}
