/*
 * Builds the lyrics popup's header from the selected list row and exposes bindable title and
 * lyrics text. The OK command sets the passed LyricsView's result to true and then closes it.
 */
using System.Data;
using System.Windows.Input;
using Kies.Interface.Database;
using Kies.Interface.Framework;
using Kies.Interface.Multimedia.Metadata;
using Kies.MVVM;
using Kies.Plugin.MusicManager.Views;

namespace Kies.Plugin.MusicManager.ViewModel
{
    /// <summary>
    /// View model of the lyrics popup: the song's title line and its lyrics text; OK closes the
    /// popup given as the command parameter.
    /// </summary>
    public class LyricsViewVM : ViewModelBase
    {
        public LyricsViewVM(IPlugin plugin, IMediaDB mediaDB, object selectedItem, bool isPopup)
        {
            // Only a DataRowView selection yields a title; anything else, including null, leaves
            // ViewTitle null.
            DataRowView row = selectedItem as DataRowView;
            if (row != null)
            {
                // A row with Title "Song A" and Artist "Band B" gives "Song A - Band B". A DBNull
                // cell formats as an empty string.
                ViewTitle = string.Format("{0} - {1}", row["Title"], row["Artist"]);
            }
        }

        public ILyrics Lyrics { get; set; }

        string _viewTitle;
        public string ViewTitle
        {
            get { return _viewTitle; }
            set
            {
                _viewTitle = value;
                OnPropertyChanged("ViewTitle");
            }
        }

        string _lyricText;
        public string LyricText
        {
            get { return _lyricText; }
            set
            {
                _lyricText = value;
                OnPropertyChanged("LyricText");
            }
        }

        #region OKCommand
        RelayCommand _OKCommand;
        public ICommand OKCommand
        {
            get
            {
                if (_OKCommand == null)
                    _OKCommand = new RelayCommand(OKCommand_Execute, (canexecute) => { return true; });
                return _OKCommand;
            }
        }

        public void OKCommand_Execute(object sender)
        {
            // Any parameter other than a LyricsView leaves the popup open.
            LyricsView content = sender as LyricsView;
            if (content != null)
            {
                content.DialogResult = true;
                content.Close();
            }
        }
        #endregion
    }
}
