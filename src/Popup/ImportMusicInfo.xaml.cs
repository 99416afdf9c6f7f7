/*
 * Code-behind for a popup frame: Close raises Closed, and SetTitle forwards a title through
 * TitleChange. Once the control is loaded, keyboard focus is placed on the confirm button.
 */
using System.Windows;
using System.Windows.Controls;
using Kies.UI.Dialogs;

namespace Kies.Plugin.Popup
{
    /// <summary>
    /// ImportMusicInfo.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ImportMusicInfo : UserControl, IPopupFrame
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

        public ImportMusicInfo()
        {
            InitializeComponent();

            // Focus is set in Loaded and not in the constructor because the button cannot take
            // focus before the control is in the visual tree.
            this.Loaded += new RoutedEventHandler(ImportMusicInfo_Loaded);
        }

        private void ImportMusicInfo_Loaded(object sender, RoutedEventArgs e)
        {
            ui_btnConfirm.Focus();
        }
    }
}
