/*
 * Builds a playlist of songs that share the selected song's genre, and does all the choosing in
 * the constructor. The seed row and the other rows of its genre from the contents table are taken
 * in order, each counted against the limit until one would go over. The names shown in SongList
 * and the summary of the song count and total length come from the same rows. The OK command needs
 * at least one song and a name. It then asks MusicManagerVM to create the playlist, add the chosen
 * files and select it in the host's tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using Kies.Interface.Framework;
using Kies.Locale.Resources;
using Kies.MVVM;
using Kies.Plugin.ContentsManagerLib;

namespace Kies.Plugin.MusicManager.Popup
{
    /// <summary>
    /// Picks the songs of the selected song's genre, the selected song first, up to the limit
    /// (counted as GetSimilarSongConditionDlgVM offers: items, hours, minutes, MB or GB), and on
    /// OK saves them as a new user playlist.
    /// </summary>
    public class MakeSimilarSongDlgVM : ViewModelBase
    {
        private MusicManagerVM _musicManagerVM;
        /// <summary>
        /// The chosen rows in order; their FilePath values fill the playlist on OK.
        /// </summary>
        private List<DataRow> _songs = new List<DataRow>();

        public MakeSimilarSongDlgVM(MusicManagerVM vm, int limit, int limitKind)
        {
            _musicManagerVM = vm;
            DataRow seed = ((DataRowView)vm.SelectedItem).Row;
            string genre = seed.Field<string>("Genre");
            // The genre goes through the host's MakeArgumentForEqualStatement before it is placed
            // inside the quoted filter literal.
            string filter = "Genre = '" + vm.Plugin.PluginHost.CoreDBManager.MakeArgumentForEqualStatement(genre) + "'";
            // The seed comes first; later rows with the seed's FilePath are skipped, so the seed
            // is not listed twice.
            IEnumerable<DataRow> candidates = new[] { seed }.Concat(vm.MyContentsDB.ContentsDataTable.Select(filter).Where(row => row.Field<string>("FilePath") != seed.Field<string>("FilePath")));

            double total = 0;
            foreach (DataRow row in candidates)
            {
                double size = GetLimitSize(row, limitKind);
                // The loop stops at the first song that would go over, so no later, smaller song
                // is tried. With a 10-minute limit and songs of 4, 5 and 3 minutes, the totals are
                // 4 and 9, then 12 is over, so two songs are kept. If the seed alone is over the
                // limit, the list stays empty and OK is disabled.
                if (total + size > limit)
                {
                    break;
                }
                total += size;
                _songs.Add(row);
                SongList.Add(string.Format("{0} - {1}", row.Field<string>("Title"), row.Field<string>("Artist")));
            }
            // The name is the seed's title with the genre in brackets, such as "Song A (Rock)";
            // with no genre, the Similar menu text is used instead.
            _playlistName = string.Format("{0} ({1})", seed.Field<string>("Title"), string.IsNullOrEmpty(genre) ? Res.MNU_Similar : genre);
            TimeSpan duration = _songs.Aggregate(TimeSpan.Zero, (sum, row) => sum + row.Field<TimeSpan>("Duration"));
            // The hours are the floor of TotalHours, so 25 hours 3 minutes 7 seconds shows as
            // 25:03:07 rather than wrapping at a day.
            SummaryText = string.Format("{0}, {1:0}:{2:00}:{3:00}", string.Format(Res.MNU_SongCount, _songs.Count), Math.Floor(duration.TotalHours), duration.Minutes, duration.Seconds);
        }

        /// <summary>
        /// What one song counts against the limit: 1 item, its length in hours or minutes, or its
        /// file size in MB or GB.
        /// </summary>
        private static double GetLimitSize(DataRow row, int limitKind)
        {
            switch (limitKind)
            {
                case 1:
                    return row.Field<TimeSpan>("Duration").TotalHours;
                case 2:
                    return row.Field<TimeSpan>("Duration").TotalMinutes;
                case 3:
                    // A 3,670,016-byte file counts as 3.5 MB; any kind not listed here counts each
                    // song as 1.
                    return row.Field<long>("FileSize") / (1024.0 * 1024.0);
                case 4:
                    return row.Field<long>("FileSize") / (1024.0 * 1024.0 * 1024.0);
                default:
                    return 1;
            }
        }

        #region Properties
        string _playlistName;
        public string PlaylistName
        {
            get { return _playlistName; }
            set
            {
                _playlistName = value;
                OnPropertyChanged("PlaylistName");
            }
        }

        ObservableCollection<string> _songList = new ObservableCollection<string>();
        public ObservableCollection<string> SongList
        {
            get { return _songList; }
        }

        /// <summary>
        /// Set once in the constructor, so it raises no change notice.
        /// </summary>
        public string SummaryText { get; private set; }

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

        #region OKCommand
        RelayCommand _OKCommand;
        public ICommand OKCommand
        {
            get
            {
                if (_OKCommand == null)
                    _OKCommand = new RelayCommand(OKCommand_Execute, (canexecute) => { return _songs.Count > 0 && !string.IsNullOrWhiteSpace(PlaylistName); });
                return _OKCommand;
            }
        }

        /// <summary>
        /// Adds the user playlist to the library and to the plug-in's playlist tree, fills it and
        /// selects it; a name already in use is refused.
        /// </summary>
        public void OKCommand_Execute(object sender)
        {
            // The name is trimmed before use, so " Mix " is created and selected as "Mix".
            string name = PlaylistName.Trim();
            PluginPlaylist playlist = _musicManagerVM.AddPlaylist(name, EPlaylistType.User, null);
            // A null playlist means the name is taken; the dialog stays open with a message so the
            // user can rename it.
            if (playlist == null)
            {
                StatusText = string.Format(Res.MSG_ExistPlaylist, name);
                return;
            }
            _musicManagerVM.AddToPlaylist(playlist, _songs.Select(row => row.Field<string>("FilePath")).ToArray());
            // The playlist is selected by name, so the tree moves to the new playlist.
            _musicManagerVM.Plugin.PluginHost.PluginTree.SelectPlaylist(_musicManagerVM.Plugin, name);

            MakeSimilarSongDlg content = sender as MakeSimilarSongDlg;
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
            // Cancel only closes the dialog when the dialog is passed as the command parameter.
            MakeSimilarSongDlg content = sender as MakeSimilarSongDlg;
            if (content != null)
            {
                content.DialogResult = false;
                content.Close();
            }
        }
        #endregion
    }
}
