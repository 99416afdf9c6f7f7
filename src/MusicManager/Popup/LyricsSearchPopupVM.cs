/*
 * Drives the lyrics search popup from the selected song's row: the constructor reads the row and
 * starts a search straight away. The search and registration answers come back through the
 * communicator's events. Each handler uses the plugin's Dispatcher to update the bound properties.
 * IsBusy gates all three commands while a request runs. One shared LyricsParameter carries the
 * file, length and bitrate from the row, plus the artist and title of the latest search. Confirm
 * adds the found lyrics id to that parameter and asks the communicator to register it. Success
 * closes the popup passed to Confirm with DialogResult true; failure leaves it open with a status
 * message.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Input;
using Kies.Interface.Framework;
using Kies.Interface.Multimedia.Metadata;
using Kies.Locale.Resources;
using Kies.MVVM;

namespace Kies.Plugin.MusicManager.Popup
{
    /// <summary>
    /// Searches the lyrics service for the selected song by artist and title, shows what it found
    /// and, on confirm, registers the found lyrics for the song's file.
    /// </summary>
    public class LyricsSearchPopupVM : ViewModelBase
    {
        private IPlugin _plugin;
        private LyricsCommunicator _lyricsCommunicator;
        /// <summary>
        /// One instance is reused for every request, so registration sends the artist and title of
        /// the last search.
        /// </summary>
        private LyricsParameter _lyricsParameter;
        /// <summary>
        /// The path of the last lyrics file found; null means nothing was found, which keeps
        /// Confirm disabled.
        /// </summary>
        private string _foundLyricsFile;
        /// <summary>
        /// Set only when Confirm runs, so the registration handler knows which popup to close.
        /// </summary>
        private LyricsSearchPopup _view;

        public LyricsSearchPopupVM(IPlugin plugin, object selectedItem)
        {
            _plugin = plugin;
            // The selected item must be a DataRowView with FilePath, Duration as TimeSpan, Bitrate
            // as int, Artist and Title columns.
            DataRowView row = (DataRowView)selectedItem;
            _lyricsParameter = new LyricsParameter();
            _lyricsParameter.FilePath = row["FilePath"].ToString();
            // The cast drops fractions of a second: a length of 3:25.7 becomes 205.
            _lyricsParameter.PlayLength = (int)row.Row.Field<TimeSpan>("Duration").TotalSeconds;
            _lyricsParameter.Bitrate = row.Row.Field<int>("Bitrate");
            // The backing fields are set directly, so no change notice fires while the object is
            // being built.
            _searchArtist = row["Artist"].ToString();
            _searchTitle = row["Title"].ToString();

            _lyricsCommunicator = new LyricsCommunicator(plugin.PluginHost);
            _lyricsCommunicator.RequestSearchLyricsCompleted += new Action<LyricsParameter, string>(_lyricsCommunicator_RequestSearchLyricsCompleted);
            _lyricsCommunicator.RequestMarkingLyricsCompleted += new Action<LyricsParameter, bool>(_lyricsCommunicator_RequestMarkingLyricsCompleted);
            // The first search runs at once with the song's own tags, before the user edits
            // anything.
            SearchCommand_Execute(null);
        }

        #region Properties
        string _searchArtist;
        public string SearchArtist
        {
            get { return _searchArtist; }
            set
            {
                _searchArtist = value;
                OnPropertyChanged("SearchArtist");
            }
        }

        string _searchTitle;
        public string SearchTitle
        {
            get { return _searchTitle; }
            set
            {
                _searchTitle = value;
                OnPropertyChanged("SearchTitle");
            }
        }

        bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
                // Makes WPF ask every command's CanExecute again, so the buttons enable or disable
                // as soon as a request starts or ends.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        string _foundLyrics;
        public string FoundLyrics
        {
            get { return _foundLyrics; }
            set
            {
                _foundLyrics = value;
                OnPropertyChanged("FoundLyrics");
            }
        }

        string _statusText;
        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                OnPropertyChanged("StatusText");
            }
        }
        #endregion

        #region Communicator handlers
        private void _lyricsCommunicator_RequestSearchLyricsCompleted(LyricsParameter lyricsParameter, string lyricsFileName)
        {
            _plugin.Dispatcher.Invoke(new Action(() =>
            {
                IsBusy = false;
                // An empty name, or a name whose file does not exist, counts as not found: the
                // text is cleared and Confirm stays disabled.
                if (string.IsNullOrEmpty(lyricsFileName) || !File.Exists(lyricsFileName))
                {
                    _foundLyricsFile = null;
                    FoundLyrics = string.Empty;
                    StatusText = Res.MSG_NoLyricsFound;
                    return;
                }
                _foundLyricsFile = lyricsFileName;
                // The whole lyrics file is read as text to show it in the popup.
                FoundLyrics = File.ReadAllText(lyricsFileName);
                StatusText = string.Empty;
            }));
        }

        private void _lyricsCommunicator_RequestMarkingLyricsCompleted(LyricsParameter lyricsParameter, bool isSuccess)
        {
            _plugin.Dispatcher.Invoke(new Action(() =>
            {
                IsBusy = false;
                if (!isSuccess)
                {
                    // On failure the popup stays open and IsBusy is false again, so the user can
                    // retry.
                    StatusText = Res.MSG_FailRegisterLyrics;
                    return;
                }
                _view.DialogResult = true;
                _view.Close();
            }));
        }
        #endregion

        #region SearchCommand
        RelayCommand _SearchCommand;
        public ICommand SearchCommand
        {
            get
            {
                if (_SearchCommand == null)
                    _SearchCommand = new RelayCommand(SearchCommand_Execute, (canexecute) => { return !IsBusy; });
                return _SearchCommand;
            }
        }

        public void SearchCommand_Execute(object sender)
        {
            IsBusy = true;
            StatusText = Res.MSG_Searching;
            // The current text box values are copied into the shared parameter, so an edited
            // artist or title is what gets searched.
            _lyricsParameter.Artist = SearchArtist;
            _lyricsParameter.Title = SearchTitle;
            _lyricsCommunicator.RequestSearchLyricsAsync(_lyricsParameter);
        }
        #endregion

        #region ConfirmCommand
        RelayCommand _ConfirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                if (_ConfirmCommand == null)
                    _ConfirmCommand = new RelayCommand(ConfirmCommand_Execute, (canexecute) => { return !IsBusy && _foundLyricsFile != null; });
                return _ConfirmCommand;
            }
        }

        public void ConfirmCommand_Execute(object sender)
        {
            _view = sender as LyricsSearchPopup;
            IsBusy = true;
            LyricsInfo lyricsInfo = new LyricsInfo();
            // The id is the found file's name without its extension: "abc.lrc" gives "abc".
            lyricsInfo.MUID = Path.GetFileNameWithoutExtension(_foundLyricsFile);
            _lyricsParameter.LyricsInfo = lyricsInfo;
            _lyricsCommunicator.RequestMarkingLyricsAsync(_lyricsParameter);
        }
        #endregion

        #region CancelCommand
        RelayCommand _CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                    _CancelCommand = new RelayCommand(CancelCommand_Execute, (canexecute) => { return true; });
                return _CancelCommand;
            }
        }

        public void CancelCommand_Execute(object sender)
        {
            // Cancel only closes the popup when the popup is passed as the command parameter.
            LyricsSearchPopup content = sender as LyricsSearchPopup;
            if (content != null)
            {
                content.DialogResult = false;
                content.Close();
            }
        }
        #endregion
    }
}
