// Stand-in for the host's library database, playlists (IMediaDB, IMusicDB): user playlists keep their songs in order, smart playlists keep their conditions (SmartPlaylistProperty as XML) and are computed from the library.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Kies.Interface.Database;
using Kies.Interface.Framework;
using Kies.Plugin.ContentsManagerLib;

namespace Kies.Host
{
    public partial class MusicDB
    {
        private static readonly XmlSerializer SmartPlaylistSerializer = new XmlSerializer(typeof(SmartPlaylistProperty));
        private DataTable _playlists;
        private DataTable _playlistItems;

        /// <summary>
        /// One row per playlist, keyed by {Title, ContentsType}; PlaylistType and ContentsType hold the enums' values.
        /// </summary>
        public DataTable PlaylistTable
        {
            get { return _playlists; }
        }

        public bool AddPlaylist(string playlistName, EPlaylistType playlistType)
        {
            if (FindPlaylist(playlistName) != null)
            {
                return false;
            }
            _playlists.Rows.Add(playlistName, (int)EContentsType.Music, (int)playlistType);
            return UpdateTable();
        }

        /// <summary>
        /// Adds the smart playlist named by the property's title, or replaces the conditions of the one of that name.
        /// </summary>
        public bool AddSmartPlaylist(SmartPlaylistProperty property)
        {
            DataRow row = FindPlaylist(property.Title) ?? _playlists.Rows.Add(property.Title, (int)property.ContentsType);
            row["PlaylistType"] = (int)property.PlaylistType;
            StringWriter writer = new StringWriter();
            SmartPlaylistSerializer.Serialize(writer, property);
            row["SmartProperty"] = writer.ToString();
            return UpdateTable();
        }

        public bool DeletePlaylist(string playlistName)
        {
            DataRow row = FindPlaylist(playlistName);
            if (row == null)
            {
                return false;
            }
            _playlists.Rows.Remove(row);
            foreach (DataRow item in GetItemRows(playlistName))
            {
                _playlistItems.Rows.Remove(item);
            }
            return UpdateTable();
        }

        public bool RenamePlaylist(string playlistName, string newPlaylistName)
        {
            DataRow row = FindPlaylist(playlistName);
            if (row == null || FindPlaylist(newPlaylistName) != null)
            {
                return false;
            }
            SmartPlaylistProperty property = GetSmartPlaylistProperty(playlistName);
            foreach (DataRow item in GetItemRows(playlistName))
            {
                item["Playlist"] = newPlaylistName;
            }
            row["Title"] = newPlaylistName;
            if (property != null)
            {
                property.Title = newPlaylistName;
                return AddSmartPlaylist(property);
            }
            return UpdateTable();
        }

        /// <summary>
        /// Appends the library's songs among filePaths that the playlist does not hold yet.
        /// </summary>
        public bool AddPlaylistItems(string playlistName, string[] filePaths)
        {
            if (FindPlaylist(playlistName) == null)
            {
                return false;
            }
            int position = GetItemRows(playlistName).Select(r => (int)r["Position"] + 1).DefaultIfEmpty(0).Max();
            foreach (string filePath in filePaths)
            {
                if (_music.Rows.Find(filePath) != null && _playlistItems.Rows.Find(new object[] { playlistName, filePath }) == null)
                {
                    _playlistItems.Rows.Add(playlistName, filePath, position++);
                }
            }
            return UpdateTable();
        }

        public bool DeletePlaylistItems(string playlistName, string[] filePaths)
        {
            foreach (string filePath in filePaths)
            {
                DataRow item = _playlistItems.Rows.Find(new object[] { playlistName, filePath });
                if (item != null)
                {
                    _playlistItems.Rows.Remove(item);
                }
            }
            return UpdateTable();
        }

        /// <summary>
        /// A copy of the playlist's songs with the library's columns: a user playlist in its order, a smart playlist
        /// computed by its conditions. Clears the playlist's refresh mark.
        /// </summary>
        public DataTable GetPlaylistTable(string playlistName)
        {
            DataRow row = FindPlaylist(playlistName);
            if (row == null)
            {
                return null;
            }
            row["IsRefresh"] = false;
            if ((int)row["PlaylistType"] == (int)EPlaylistType.User)
            {
                return CopyRows(GetPlaylistRows(playlistName));
            }
            int totalItemCount = 0;
            return GetSmartPlaylistTable(playlistName, ref totalItemCount);
        }

        /// <summary>
        /// Marks the playlist to be built again (GetPlaylistTable) the next time it is shown.
        /// </summary>
        public void SetPlaylistRefresh(string playlistName)
        {
            FindPlaylist(playlistName)["IsRefresh"] = true;
        }

        public SmartPlaylistProperty GetSmartPlaylistProperty(string playlistName)
        {
            DataRow row = FindPlaylist(playlistName);
            string xml = row == null ? null : row["SmartProperty"] as string;
            return xml == null ? null : (SmartPlaylistProperty)SmartPlaylistSerializer.Deserialize(new StringReader(xml));
        }

        /// <summary>
        /// The songs matching the smart playlist's conditions in its order, at most LimitCount of them when the
        /// playlist is limited; totalItemCount is the number returned.
        /// </summary>
        public DataTable GetSmartPlaylistTable(string playlistName, ref int totalItemCount)
        {
            SmartPlaylistProperty property = GetSmartPlaylistProperty(playlistName);
            DataTable table = CopyRows(GetSmartPlaylistRows(property, property.IsCheckLimit ? property.LimitCount : int.MaxValue));
            totalItemCount = table.Rows.Count;
            return table;
        }

        private IEnumerable<DataRow> GetSmartPlaylistRows(SmartPlaylistProperty property, int count)
        {
            return _music.Select(property.GetSmartPlaylistFilter(), property.GetSmartPlaylistOrder()).Take(count);
        }

        private IEnumerable<DataRow> GetPlaylistRows(string playlistName)
        {
            return GetItemRows(playlistName).OrderBy(r => (int)r["Position"]).Select(r => _music.Rows.Find(r["FilePath"]));
        }

        private DataRow[] GetItemRows(string playlistName)
        {
            return _playlistItems.Select("Playlist = '" + Escape(playlistName) + "'");
        }

        private DataRow FindPlaylist(string playlistName)
        {
            return _playlists.Rows.Find(new object[] { playlistName, (int)EContentsType.Music });
        }

        /// <summary>
        /// A change written into the copy reaches the library's row with the same FilePath.
        /// </summary>
        private DataTable CopyRows(IEnumerable<DataRow> rows)
        {
            DataTable copy = _music.Clone();
            foreach (DataRow row in rows)
            {
                copy.ImportRow(row);
            }
            copy.AcceptChanges();
            copy.ColumnChanged += (sender, e) =>
            {
                DataRow row = _music.Rows.Find(e.Row["FilePath"]);
                if (row != null)
                {
                    row[e.Column.ColumnName] = e.ProposedValue;
                }
            };
            return copy;
        }

        private void CreatePlaylistTables()
        {
            _playlists = _dataSet.Tables.Add("Playlist");
            _playlists.Columns.Add("Title", typeof(string));
            _playlists.Columns.Add("ContentsType", typeof(int));
            _playlists.Columns.Add("PlaylistType", typeof(int));
            _playlists.Columns.Add("SmartProperty", typeof(string));
            _playlists.Columns.Add("IsRefresh", typeof(bool)).DefaultValue = false;
            _playlists.PrimaryKey = new[] { _playlists.Columns["Title"], _playlists.Columns["ContentsType"] };

            _playlistItems = _dataSet.Tables.Add("PlaylistItem");
            _playlistItems.Columns.Add("Playlist", typeof(string));
            _playlistItems.Columns.Add("FilePath", typeof(string));
            _playlistItems.Columns.Add("Position", typeof(int));
            _playlistItems.PrimaryKey = new[] { _playlistItems.Columns["Playlist"], _playlistItems.Columns["FilePath"] };
        }
    }
}
