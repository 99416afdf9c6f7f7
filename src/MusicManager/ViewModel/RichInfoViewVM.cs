/*
 * RefreshData fills the bound fields from a list row and, for a song, starts a request to the
 * music-info service. The two completion handlers store each answer in the library. If the row is
 * still the one shown, they then chain a second request or fill the album track list. _currentRow
 * is the shared guard that drops answers for rows already left, and the handlers pass their work
 * to the plugin's dispatcher before touching the library or bound fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using AMG.Lasso;
using Kies.Interface.Framework;
using Kies.Locale.Resources;
using Kies.MVVM;

namespace Kies.Plugin.MusicManager.ViewModel
{
    /// <summary>
    /// The side pane's details: the selected song from its row plus its album's track list from
    /// the music-info service (cached in the library), or for an artist group the artist's albums
    /// in the library.
    /// </summary>
    public class RichInfoViewVM : ViewModelBase
    {
        private IPlugin _plugin;
        private AMGCommunicator _amgCommunicator;
        /// <summary>
        /// The row last passed to RefreshData. The completion handlers compare each request's
        /// target with it by reference to ignore stale answers.
        /// </summary>
        private DataRowView _currentRow;

        public RichInfoViewVM(IPlugin plugin)
        {
            _plugin = plugin;
            _amgCommunicator = new AMGCommunicator(plugin.PluginHost);
            // Both handlers are subscribed once here and serve every later request of this
            // instance.
            _amgCommunicator.RequestTrackInfoCompleted += new Action<AMGRequestParam, IAMGTrackInfo>(_amgCommunicator_RequestTrackInfoCompleted);
            _amgCommunicator.RequestAlbumTracksInfoListCompleted += new Action<AMGRequestParam, IList<AlbumTracks>>(_amgCommunicator_RequestAlbumTracksInfoListCompleted);
        }

        #region Properties
        string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }

        string _artist;
        public string Artist
        {
            get { return _artist; }
            set { _artist = value; OnPropertyChanged("Artist"); }
        }

        string _album;
        public string Album
        {
            get { return _album; }
            set { _album = value; OnPropertyChanged("Album"); }
        }

        string _genre;
        public string Genre
        {
            get { return _genre; }
            set { _genre = value; OnPropertyChanged("Genre"); }
        }

        string _year;
        public string Year
        {
            get { return _year; }
            set { _year = value; OnPropertyChanged("Year"); }
        }

        byte[] _albumArt;
        public byte[] AlbumArt
        {
            get { return _albumArt; }
            set { _albumArt = value; OnPropertyChanged("AlbumArt"); }
        }

        bool _isSong;
        public bool IsSong
        {
            get { return _isSong; }
            set { _isSong = value; OnPropertyChanged("IsSong"); }
        }

        string _infoTitle;
        public string InfoTitle
        {
            get { return _infoTitle; }
            set { _infoTitle = value; OnPropertyChanged("InfoTitle"); }
        }

        /// <summary>
        /// Created once and only cleared and refilled, so bindings to InfoList stay attached.
        /// </summary>
        ObservableCollection<string> _infoList = new ObservableCollection<string>();
        public ObservableCollection<string> InfoList
        {
            get { return _infoList; }
        }
        #endregion

        /// <summary>
        /// Shows the row's details. For a song the album's track list is then asked of the
        /// music-info service, by the song's track id when it has one, otherwise by its title and
        /// artist. For an artist group (isArtist) the artist's albums come from the library.
        /// </summary>
        public void RefreshData(DataRowView row, bool isArtist)
        {
            // Everything is reset first so that fields from the previous row never linger while
            // the new answer is pending.
            _currentRow = row;
            InfoList.Clear();
            InfoTitle = null;
            Album = Genre = Year = null;
            IsSong = row != null && !isArtist;
            if (row == null)
            {
                Title = Artist = null;
                AlbumArt = null;
                return;
            }
            // A table without an AlbumArt column, or a cell that is not a byte array, gives no art
            // rather than throwing.
            AlbumArt = row.Row.Table.Columns.Contains("AlbumArt") ? row["AlbumArt"] as byte[] : null;

            if (isArtist)
            {
                string artist = row["Artist"].ToString();
                // The artist name goes through the host's equal-statement helper before it is
                // placed inside the quoted filter literal.
                string filter = "Artist = '" + _plugin.PluginHost.CoreDBManager.MakeArgumentForEqualStatement(artist) + "'";
                DataRow[] songs = _plugin.PluginHost.MusicDB.ContentsDataTable.Select(filter);
                Title = artist;
                // Artist is reused as the song-count line; for example, 12 matching rows format
                // Res.MNU_SongCount with 12.
                Artist = string.Format(Res.MNU_SongCount, songs.Length);
                InfoTitle = Kies.Locale.Resources.Res.MNU_Album;
                // Empty album names are dropped, duplicates are merged, and the rest are sorted,
                // so songs on albums B, A, A and one with no album give A, B.
                foreach (string album in songs.Select(song => song.Field<string>("Album")).Where(album => !string.IsNullOrEmpty(album)).Distinct().OrderBy(album => album))
                {
                    InfoList.Add(album);
                }
                return;
            }

            Title = row["Title"].ToString();
            Artist = row["Artist"].ToString();
            Album = row["Album"].ToString();
            Genre = row["Genre"].ToString();
            // A stored release year of 0 means no year and is shown as empty.
            Year = row["DateReleased"].ToString() == "0" ? string.Empty : row["DateReleased"].ToString();

            string trackId = row["TrackID"].ToString();
            string filePath = row["FilePath"].ToString();
            // Without a track id the service is first asked to identify the track, and its
            // completion handler then asks for the album list, so such a song takes two round
            // trips.
            if (string.IsNullOrEmpty(trackId))
            {
                _amgCommunicator.RequestTrackInfoAsync(new AMGRequestParam(row, null, null, null, filePath));
            }
            else
            {
                _amgCommunicator.RequestAlbumTracksInfoListAsync(new AMGRequestParam(row, trackId, null, filePath));
            }
        }

        private void _amgCommunicator_RequestTrackInfoCompleted(AMGRequestParam amgRequestParam, IAMGTrackInfo track)
        {
            if (track == null)
            {
                return;
            }
            _plugin.Dispatcher.Invoke(new Action(() =>
            {
                _plugin.PluginHost.MusicDB.AddRichInfoXMLInfo(track.Id, _plugin.PluginHost.MetadataManager.AMGWrapHelper.ConvertTrackInfoToXml(track));
                // If another row was selected meanwhile, the answer is still cached but no album
                // request follows.
                if (amgRequestParam.TargetItem == _currentRow)
                {
                    _amgCommunicator.RequestAlbumTracksInfoListAsync(new AMGRequestParam(amgRequestParam.TargetItem, track.Id, null, amgRequestParam.FilePath));
                }
            }));
        }

        private void _amgCommunicator_RequestAlbumTracksInfoListCompleted(AMGRequestParam amgRequestParam, IList<AlbumTracks> albumTracksList)
        {
            // No answer, or an empty list, leaves the pane as RefreshData reset it, with no track
            // list.
            if (albumTracksList == null || albumTracksList.Count == 0)
            {
                return;
            }
            // Only the first album of the answer is cached and shown.
            AMGAlbum album = albumTracksList[0].Album;
            _plugin.Dispatcher.Invoke(new Action(() =>
            {
                _plugin.PluginHost.MusicDB.AddRichInfoXMLInfo(album.Id, _plugin.PluginHost.MetadataManager.AMGWrapHelper.ConvertAlbumInfoToXml(album, true, false));
                if (amgRequestParam.TargetItem != _currentRow)
                {
                    return;
                }
                // An album "X" dated "1999" heads the list as "X (1999)"; without a date it shows
                // just "X".
                InfoTitle = string.IsNullOrEmpty(album.Date) ? album.Title : string.Format("{0} ({1})", album.Title, album.Date);
                InfoList.Clear();
                // Numbering runs on across discs, so two discs of 10 and 8 tracks give entries 1
                // to 18.
                int number = 0;
                foreach (AMGDisc disc in album.Discs)
                {
                    foreach (IAMGTrackInfo albumTrack in disc.Tracks)
                    {
                        InfoList.Add(string.Format("{0}. {1}", ++number, albumTrack.Name));
                    }
                }
            }));
        }
    }
}
