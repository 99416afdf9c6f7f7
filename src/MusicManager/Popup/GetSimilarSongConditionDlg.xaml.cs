/*
 * Code-behind for a popup frame: Close raises Closed, and SetTitle forwards a title through
 * TitleChange. Its view model's OK and Cancel commands set DialogResult before closing.
 */
using System.Windows;
using System.Windows.Controls;
using Kies.Locale.Resources;
using Kies.UI.Dialogs;

namespace Kies.Plugin.MusicManager.Popup
{
    /// <summary>
    /// GetSimilarSongConditionDlg.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class GetSimilarSongConditionDlg : UserControl, IPopupFrame
    {
        /// <summary>
        /// Closed has no arguments, so whoever handles it reads DialogResult to learn how the
        /// dialog ended.
        /// </summary>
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

        public GetSimilarSongConditionDlg()
        {
            InitializeComponent();
        }
    }
}
