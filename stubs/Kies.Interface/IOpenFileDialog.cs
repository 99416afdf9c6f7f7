// Stand-in for the host's file-open dialog contract (Kies.Interface).
using Kies.Interface.Multimedia;

namespace Kies.Interface
{
    public interface IOpenFileDialog
    {
        bool IsMultiSelect { get; set; }
        string InitialDirectory { get; set; }
        string FileName { get; }
        string[] FileNames { get; }

        void SetFilter(params EMediaType[] mediaTypes);
        bool ShowDialog();
    }
}
