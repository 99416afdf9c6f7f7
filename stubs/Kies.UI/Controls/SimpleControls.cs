// Stand-in for the host UI library's plain controls (Kies.UI.Controls): search box, image radio button, loading indicator.
using System.Windows.Controls;

namespace Kies.UI.Controls
{
    public class SearchTextBox : LenTextBox
    {
    }

    public class ImageRadioButton : RadioButton
    {
    }

    public class Loading : ProgressBar
    {
        public Loading()
        {
            IsIndeterminate = true;
        }
    }
}
