// Stand-in for the host's lyrics store (ILyrics): lyrics registered per audio file, kept in a DataSet XML file in the host's data folder.
using System;
using System.Data;
using System.IO;
using Kies.Interface.Multimedia.Metadata;

namespace Kies.Host
{
    public class Lyrics : ILyrics
    {
        private readonly string _storePath;
        private readonly string _catalogueFolder;
        private readonly DataSet _dataSet = new DataSet("LyricsStore");
        private readonly DataTable _table;

        public Lyrics(string storePath, string catalogueFolder)
        {
            _storePath = storePath;
            _catalogueFolder = catalogueFolder;
            _table = _dataSet.Tables.Add("Lyrics");
            _table.Columns.Add("FilePath", typeof(string));
            _table.Columns.Add("MUID", typeof(string));
            _table.Columns.Add("Text", typeof(string));
            _table.PrimaryKey = new[] { _table.Columns["FilePath"] };
            if (File.Exists(storePath))
            {
                _dataSet.ReadXml(storePath, XmlReadMode.IgnoreSchema);
                _dataSet.AcceptChanges();
            }
        }

        /// <summary>
        /// Raised with the file path and whether it now has lyrics.
        /// </summary>
        public event Action<string, bool> LyricsChanged;

        public bool HasLyrics(string filePath)
        {
            lock (_dataSet)
            {
                return _table.Rows.Find(filePath) != null;
            }
        }

        public void GetFullLyrics(string filePath, ref string lyrics)
        {
            lock (_dataSet)
            {
                DataRow row = _table.Rows.Find(filePath);
                if (row != null)
                {
                    lyrics = row["Text"] as string;
                }
            }
        }

        /// <summary>
        /// Registers the catalogue's lyrics for the song's artist and title; false when the catalogue has none.
        /// </summary>
        public bool InsertLyrics(string filePath, string title, string artist, int playLength, int bitrate)
        {
            string entry = LyricsSearch.FindEntry(_catalogueFolder, artist, title);
            if (entry == null)
            {
                return false;
            }
            Save(filePath, Path.GetFileNameWithoutExtension(entry), LyricsSearch.ReadLyrics(entry));
            return true;
        }

        public bool DeleteLyrics(string filePath)
        {
            lock (_dataSet)
            {
                DataRow row = _table.Rows.Find(filePath);
                if (row == null)
                {
                    return false;
                }
                row.Delete();
                Write();
            }
            OnLyricsChanged(filePath, false);
            return true;
        }

        public void Save(string filePath, string muid, string text)
        {
            lock (_dataSet)
            {
                DataRow row = _table.Rows.Find(filePath) ?? _table.Rows.Add(filePath);
                row["MUID"] = muid;
                row["Text"] = text;
                Write();
            }
            OnLyricsChanged(filePath, true);
        }

        private void Write()
        {
            _dataSet.AcceptChanges();
            _dataSet.WriteXml(_storePath, XmlWriteMode.WriteSchema);
        }

        private void OnLyricsChanged(string filePath, bool hasLyrics)
        {
            if (LyricsChanged != null)
            {
                LyricsChanged(filePath, hasLyrics);
            }
        }
    }
}
