/*
 * Code-behind for the file transfer result popup, which only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Kies.Interface;

namespace Kies.Plugin.Popup
{
    public partial class FileTransportResult : UserControl
    {
        public FileTransportResult()
        {
            InitializeComponent();
        }    
    }
}
