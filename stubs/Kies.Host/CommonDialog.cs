// Stand-in for the host's common dialogs (ICommonDialog): each request gets a fresh file-open dialog.
using Kies.Interface;
using Kies.Interface.Framework;

namespace Kies.Host
{
    public class CommonDialog : ICommonDialog
    {
        public IOpenFileDialog OpenFileDlg
        {
            get { return new OpenFileDialog(); }
        }
    }
}
