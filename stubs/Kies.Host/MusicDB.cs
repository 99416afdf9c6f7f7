// Stand-in for the host's library database (IMediaDB, IMusicDB): the songs, playlists and rich-info cache as DataTables, saved as DataSet XML in the host's data folder.
using System;
using System.Data;
using System.IO;
using Kies.Interface.Database;
using Kies.Interface.Multimedia.Metadata;
using Kies.Interface.Multimedia.MediaPlay;

namespace Kies.Host
{
    /// <summary>
    /// Writes save the file at once, except adding and removing songs (batch work, saved by the next UpdateTable or on
    /// exit) and PlayState, which is not kept across runs.
    /// </summary>
    public partial class MusicDB : IMusicDB
    {
        private readonly string _filePath;
        private readonly MetadataManager _metadata;
        private readonly DataSet _dataSet = new DataSet("MusicLibrary");
        private readonly DataTable _music;
        private readonly DataTable _richInfo;
        private bool _isChanged;

        public MusicDB(string filePath, MetadataManager metadata)
        {
            _filePath = filePath;
            _metadata = metadata;
            _music = CreateMusicTable();
            _dataSet.Tables.Add(_music);
            _richInfo = _dataSet.Tables.Add("RichInfo");
            _richInfo.Columns.Add("ID", typeof(string));
            _richInfo.Columns.Add("Xml", typeof(string));
            _richInfo.PrimaryKey = new[] { _richInfo.Columns["ID"] };
            CreatePlaylistTables();

            if (File.Exists(filePath))
            {
                _dataSet.ReadXml(filePath, XmlReadMode.IgnoreSchema);
            }
            foreach (DataRow row in _music.Rows)
            {
                row["PlayState"] = (long)PlayStates.Stop;
            }
            _dataSet.AcceptChanges();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                if (_isChanged)
                {
                    UpdateTable();
                }
            };
        }

        public DataTable ContentsDataTable
        {
            get { return _music; }
        }

        /// <summary>
        /// Adds a song with its tags, playing time, bit rate and file details; false when it is already in the
        /// library or is not a readable audio file.
        /// </summary>
        public bool AddItem(string filePath)
        {
            AudioMetadata tags;
            TimeSpan duration;
            int bitrate;
            if (_music.Rows.Find(filePath) != null
                || !_metadata.GetAudioProperties(filePath, out duration, out bitrate)
                || !_metadata.GetAudioMetadata(filePath, out tags))
            {
                return false;
            }

            FileInfo file = new FileInfo(filePath);
            DataRow row = _music.NewRow();
            row["FilePath"] = filePath;
            row["Title"] = string.IsNullOrEmpty(tags.Title) ? Path.GetFileNameWithoutExtension(filePath) : tags.Title;
            row["Artist"] = tags.Artist ?? string.Empty;
            row["Album"] = tags.Album ?? string.Empty;
            row["AlbumArtist"] = tags.AlbumArtist ?? string.Empty;
            row["Composer"] = tags.Composer ?? string.Empty;
            row["Genre"] = tags.Genre ?? string.Empty;
            row["TrackNo"] = tags.TrackNo;
            row["DiscNo"] = tags.DiscNum;
            row["DateReleased"] = tags.Year;
            row["Rating"] = tags.Rating;
            row["AlbumRating"] = tags.AlbumRating;
            row["AlbumArt"] = (object)tags.AlbumArt ?? DBNull.Value;
            row["Lyrics"] = !string.IsNullOrEmpty(tags.Lyrics);
            row["Duration"] = duration;
            row["Bitrate"] = bitrate;
            row["FileSize"] = file.Length;
            row["FileFormat"] = file.Extension.TrimStart('.').ToUpperInvariant();
            row["RevisionDate"] = file.LastWriteTime;
            row["DateAdded"] = DateTime.Now;
            _music.Rows.Add(row);
            row.AcceptChanges();
            _isChanged = true;
            return true;
        }

        /// <summary>
        /// Removes the song from the library and from every playlist.
        /// </summary>
        public bool DeleteItem(string filePath)
        {
            DataRow row = _music.Rows.Find(filePath);
            if (row == null)
            {
                return false;
            }
            _music.Rows.Remove(row);
            foreach (DataRow item in _playlistItems.Select("FilePath = '" + Escape(filePath) + "'"))
            {
                _playlistItems.Rows.Remove(item);
            }
            _isChanged = true;
            return true;
        }

        public DataRow GetDataRow(string filePath)
        {
            return _music.Rows.Find(filePath);
        }

        /// <summary>
        /// False when the song is not in the library or the value does not fit the column; null sets the column's default.
        /// A new FilePath (a moved file) is carried into the playlists.
        /// </summary>
        public bool SetDataRowValue(string filePath, string columnName, object newValue)
        {
            DataRow row = _music.Rows.Find(filePath);
            if (row == null)
            {
                return false;
            }
            try
            {
                row[columnName] = newValue ?? _music.Columns[columnName].DefaultValue;
            }
            catch (Exception e) when (e is ArgumentException || e is DataException)
            {
                return false;
            }
            if (columnName == "FilePath")
            {
                foreach (DataRow item in _playlistItems.Select("FilePath = '" + Escape(filePath) + "'"))
                {
                    item["FilePath"] = newValue;
                }
            }
            return columnName == "PlayState" || UpdateTable();
        }

        public void IncreasePlayCount(string filePath)
        {
            DataRow row = _music.Rows.Find(filePath);
            row["PlayCount"] = (int)row["PlayCount"] + 1;
            UpdateTable();
        }

        public void SetLastPlayedDateTime(string filePath)
        {
            DataRow row = _music.Rows.Find(filePath);
            row["LastPlayDate"] = DateTime.Now;
            UpdateTable();
        }

        public void ResetPlayState()
        {
            foreach (DataRow row in _music.Select("PlayState <> " + (int)PlayStates.Stop))
            {
                row["PlayState"] = (long)PlayStates.Stop;
            }
        }

        /// <summary>
        /// Keeps the music-info service's XML for a track or album id.
        /// </summary>
        public void AddRichInfoXMLInfo(string id, string xml)
        {
            DataRow row = _richInfo.Rows.Find(id) ?? _richInfo.Rows.Add(id);
            row["Xml"] = xml;
            UpdateTable();
        }

        /// <summary>
        /// Commits every change and writes the whole library file.
        /// </summary>
        public bool UpdateTable()
        {
            string temporary = _filePath + ".tmp";
            _dataSet.AcceptChanges();
            _dataSet.WriteXml(temporary, XmlWriteMode.WriteSchema);
            if (File.Exists(_filePath))
            {
                File.Replace(temporary, _filePath, null);
            }
            else
            {
                File.Move(temporary, _filePath);
            }
            _isChanged = false;
            return true;
        }

        private static DataTable CreateMusicTable()
        {
            DataTable table = new DataTable("Music");
            foreach (string name in new[] { "FilePath", "Title", "Artist", "Album", "AlbumArtist", "Composer", "Genre", "FileFormat", "Thumbnail", "TrackID", "AlbumID", "PerformerID" })
            {
                table.Columns.Add(name, typeof(string)).DefaultValue = string.Empty;
            }
            foreach (string name in new[] { "TrackNo", "DiscNo", "DateReleased", "Rating", "AlbumRating", "PlayCount", "Equalizer", "Bitrate", "Score", "Mood" })
            {
                table.Columns.Add(name, typeof(int)).DefaultValue = 0;
            }
            foreach (string name in new[] { "FileSize", "DRMProperty", "PlayState" })
            {
                table.Columns.Add(name, typeof(long)).DefaultValue = 0L;
            }
            foreach (string name in new[] { "IsLicenseExpired", "Lyrics" })
            {
                table.Columns.Add(name, typeof(bool)).DefaultValue = false;
            }
            table.Columns.Add("Duration", typeof(TimeSpan)).DefaultValue = TimeSpan.Zero;
            table.Columns.Add("DateAdded", typeof(DateTime));
            table.Columns.Add("RevisionDate", typeof(DateTime));
            table.Columns.Add("LastPlayDate", typeof(DateTime));
            table.Columns.Add("AlbumArt", typeof(byte[]));
            table.PrimaryKey = new[] { table.Columns["FilePath"] };
            return table;
        }

        private static string Escape(string value)
        {
            return value.Replace("'", "''");
        }
    }
}
