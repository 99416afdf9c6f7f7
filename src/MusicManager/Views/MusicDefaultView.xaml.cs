/*
 * Only loads the markup of the default music view.
 */
using System.Windows.Controls;

namespace Kies.Plugin.MusicManager.Views
{
    public partial class MusicDefaultView : UserControl
    {
        public MusicDefaultView()
        {
            InitializeComponent();
        }
    }
}
