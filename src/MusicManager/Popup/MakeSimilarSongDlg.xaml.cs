/*
 * Content for the similar-songs popup. Close and SetTitle only raise Closed and TitleChange for
 * the hosting frame to act on. OK and Cancel in the view model set DialogResult before calling
 * Close.
 */
using System.Windows.Controls;
using Kies.UI.Dialogs;

namespace Kies.Plugin.MusicManager.Popup
{
    public partial class MakeSimilarSongDlg : UserControl, IPopupFrame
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

        public MakeSimilarSongDlg()
        {
            InitializeComponent();
        }
    }
}
