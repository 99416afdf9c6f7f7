/*
 * Code-behind of the lyrics popup, hosted in a dialog frame. It holds the result that
 * LyricsViewVM's OK command sets, and it passes Close and SetTitle on to any Closed and
 * TitleChange subscribers.
 */
using System.Windows.Controls;
using Kies.UI.Dialogs;

namespace Kies.Plugin.MusicManager.Views
{
    public partial class LyricsView : UserControl, IPopupFrame
    {
        public event Close Closed;
        public void Close()
        {
            if (this.Closed != null)
            {
                this.Closed();
            }
        }
        public bool DialogResult { get; set; }
        public event SetTitle TitleChange;
        public void SetTitle(string title)
        {
            if (this.TitleChange != null)
            {
                this.TitleChange(title);
            }
        }

        public LyricsView()
        {
            InitializeComponent();
        }
    }
}
