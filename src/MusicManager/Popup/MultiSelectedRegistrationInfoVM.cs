/*
 * Holds tag values for several songs, each with a flag saying whether that tag should be written.
 * The setters only store the value and raise a change notice. Editing a value does not set its
 * flag, so the flags change only when set on their own or when album art is chosen. OK and Cancel
 * just set the popup's DialogResult and close it, so the caller must read the values and flags
 * after the popup closes.
 */
using System.IO;
using System.Windows.Input;
using Kies.Locale.Resources;
using Kies.MVVM;
using Microsoft.Win32;

namespace Kies.Plugin.MusicManager.Popup
{
    /// <summary>
    /// Tag values for several songs at once. The caller prefills the values the songs share; each
    /// Is* flag says the user changed that field, so only those tags are written.
    /// </summary>
    public class MultiSelectedRegistrationInfoVM : ViewModelBase
    {
        #region Tag values
        string _album;
        public string Album
        {
            get { return _album; }
            set { _album = value; OnPropertyChanged("Album"); }
        }

        string _artist;
        public string Artist
        {
            get { return _artist; }
            set { _artist = value; OnPropertyChanged("Artist"); }
        }

        string _albumArtist;
        public string AlbumArtist
        {
            get { return _albumArtist; }
            set { _albumArtist = value; OnPropertyChanged("AlbumArtist"); }
        }

        string _genre;
        public string Genre
        {
            get { return _genre; }
            set { _genre = value; OnPropertyChanged("Genre"); }
        }

        string _composer;
        public string Composer
        {
            get { return _composer; }
            set { _composer = value; OnPropertyChanged("Composer"); }
        }

        string _dateReleased;
        public string DateReleased
        {
            get { return _dateReleased; }
            set { _dateReleased = value; OnPropertyChanged("DateReleased"); }
        }

        /// <summary>
        /// The raw bytes of the chosen image file; they are not decoded or checked here.
        /// </summary>
        byte[] _albumArt;
        public byte[] AlbumArt
        {
            get { return _albumArt; }
            set { _albumArt = value; OnPropertyChanged("AlbumArt"); }
        }
        #endregion

        #region Is* checks
        /// <summary>
        /// Setting Album does not change this flag; each flag is independent of its value.
        /// </summary>
        bool _isAlbum;
        public bool IsAlbum
        {
            get { return _isAlbum; }
            set { _isAlbum = value; OnPropertyChanged("IsAlbum"); }
        }

        bool _isArtist;
        public bool IsArtist
        {
            get { return _isArtist; }
            set { _isArtist = value; OnPropertyChanged("IsArtist"); }
        }

        bool _isAlbumArtist;
        public bool IsAlbumArtist
        {
            get { return _isAlbumArtist; }
            set { _isAlbumArtist = value; OnPropertyChanged("IsAlbumArtist"); }
        }

        bool _isGenre;
        public bool IsGenre
        {
            get { return _isGenre; }
            set { _isGenre = value; OnPropertyChanged("IsGenre"); }
        }

        bool _isComposer;
        public bool IsComposer
        {
            get { return _isComposer; }
            set { _isComposer = value; OnPropertyChanged("IsComposer"); }
        }

        bool _isDateReleased;
        public bool IsDateReleased
        {
            get { return _isDateReleased; }
            set { _isDateReleased = value; OnPropertyChanged("IsDateReleased"); }
        }

        bool _isAlbumArt;
        public bool IsAlbumArt
        {
            get { return _isAlbumArt; }
            set { _isAlbumArt = value; OnPropertyChanged("IsAlbumArt"); }
        }
        #endregion

        #region SelectAlbumArtCommand
        RelayCommand _SelectAlbumArtCommand;
        public ICommand SelectAlbumArtCommand
        {
            get
            {
                if (_SelectAlbumArtCommand == null)
                    _SelectAlbumArtCommand = new RelayCommand(SelectAlbumArtCommand_Execute, (canexecute) => { return true; });
                return _SelectAlbumArtCommand;
            }
        }

        public void SelectAlbumArtCommand_Execute(object sender)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // The file type filter comes from the localized resource string.
            dialog.Filter = Res.MNU_ImageFileFilter;
            // ShowDialog returns a nullable bool; only true loads a file, so cancelling leaves the
            // art and its flag as they were.
            if (dialog.ShowDialog() == true)
            {
                AlbumArt = File.ReadAllBytes(dialog.FileName);
                // Choosing an image marks the art to be written, since album art has no text field
                // to tick.
                IsAlbumArt = true;
            }
        }
        #endregion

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
            // OK only closes the popup when the popup is passed as the command parameter.
            MultiSelectedRegistrationInfo content = sender as MultiSelectedRegistrationInfo;
            if (content != null)
            {
                content.DialogResult = true;
                content.Close();
            }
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
            // Cancel reports false, so the caller can ignore any values that were edited.
            MultiSelectedRegistrationInfo content = sender as MultiSelectedRegistrationInfo;
            if (content != null)
            {
                content.DialogResult = false;
                content.Close();
            }
        }
        #endregion
    }
}
