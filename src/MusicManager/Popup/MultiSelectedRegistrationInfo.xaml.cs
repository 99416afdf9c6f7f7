using System.Windows.Controls;
using Kies.UI.Dialogs;

namespace Kies.Plugin.MusicManager.Popup
{
    public partial class MultiSelectedRegistrationInfo : UserControl, IPopupFrame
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

        public MultiSelectedRegistrationInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Typing in a field ticks its check box, so the edited tag is written; text set by the
        /// prefill arrives without keyboard focus and leaves the box as it is.
        /// </summary>
        private void OnFieldTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox field = (TextBox)sender;
            if (field.IsKeyboardFocusWithin)
            {
                ((CheckBox)field.Tag).IsChecked = true;
            }
        }
    }
}
