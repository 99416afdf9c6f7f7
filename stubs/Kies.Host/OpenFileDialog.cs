// Stand-in for the host's file-open dialog (IOpenFileDialog): the WPF OpenFileDialog with a filter built from media types.
using System.Linq;
using Kies.Interface;
using Kies.Interface.Multimedia;

namespace Kies.Host
{
    public class OpenFileDialog : IOpenFileDialog
    {
        private readonly Microsoft.Win32.OpenFileDialog _dialog = new Microsoft.Win32.OpenFileDialog();

        public bool IsMultiSelect
        {
            get { return _dialog.Multiselect; }
            set { _dialog.Multiselect = value; }
        }

        public string InitialDirectory
        {
            get { return _dialog.InitialDirectory; }
            set { _dialog.InitialDirectory = value; }
        }

        public string FileName
        {
            get { return _dialog.FileName; }
        }

        public string[] FileNames
        {
            get { return _dialog.FileNames; }
        }

        public void SetFilter(params EMediaType[] mediaTypes)
        {
            _dialog.Filter = string.Join("|", mediaTypes.Select(t =>
            {
                string patterns = string.Join(";", FileFormatManager.GetExtensions(t).Select(e => "*" + e));
                return string.Format("{0} ({1})|{1}", GetDescription(t), patterns);
            }));
        }

        public bool ShowDialog()
        {
            return _dialog.ShowDialog() == true;
        }

        private static string GetDescription(EMediaType mediaType)
        {
            switch (mediaType)
            {
                case EMediaType.FILE_AUDIO:
                    return "Audio files";
                case EMediaType.FILE_AUDIO_SUPPORTED:
                    return "Supported audio files";
                default:
                    return mediaType.ToString().Split('_').Last();
            }
        }
    }
}
