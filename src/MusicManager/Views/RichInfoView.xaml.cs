/*
 * Only loads the markup of the side details pane.
 */
using System.Windows.Controls;

namespace Kies.Plugin.MusicManager.Views
{
    public partial class RichInfoView : UserControl
    {
        public RichInfoView()
        {
            InitializeComponent();
        }
    }
}
