// Stand-in for the host's lyrics search service (ILyricsSearch): looks lyrics up by artist and title in the lyrics catalogue folder shipped with Kies.Host.
using System;
using System.IO;
using System.Linq;
using Kies.Interface.Multimedia.Metadata;

namespace Kies.Host
{
    /// <summary>
    /// A catalogue entry is a text file "&lt;MUID&gt;.txt": an "Artist:" line, a "Title:" line, a blank line, then the lyrics.
    /// </summary>
    public class LyricsSearch : ILyricsSearch
    {
        private readonly string _catalogueFolder;
        private readonly Lyrics _store;

        public LyricsSearch(string catalogueFolder, Lyrics store)
        {
            _catalogueFolder = catalogueFolder;
            _store = store;
        }

        /// <summary>
        /// Returns the path of the catalogue entry for the artist and title (its MUID is the file name without
        /// extension), or null when the catalogue has none.
        /// </summary>
        public string Search(string artist, string title, string filePath)
        {
            return FindEntry(_catalogueFolder, artist, title);
        }

        /// <summary>
        /// Registers the catalogue entry muid as the lyrics of filePath: 0 on success, 1 when the entry does not exist.
        /// </summary>
        public int Marking(string artist, string title, string muid, string filePath, int playLength, int bitrate)
        {
            string entry = Path.Combine(_catalogueFolder, muid + ".txt");
            if (!File.Exists(entry))
            {
                return 1;
            }
            _store.Save(filePath, muid, ReadLyrics(entry));
            return 0;
        }

        public static string FindEntry(string catalogueFolder, string artist, string title)
        {
            return Directory.GetFiles(catalogueFolder, "*.txt").FirstOrDefault(entry =>
            {
                string[] lines = File.ReadAllLines(entry);
                return lines.Length > 1 && Matches(lines[0], "Artist:", artist) && Matches(lines[1], "Title:", title);
            });
        }

        public static string ReadLyrics(string entry)
        {
            return string.Join(Environment.NewLine, File.ReadAllLines(entry).Skip(3));
        }

        private static bool Matches(string line, string field, string value)
        {
            return line.StartsWith(field) && string.Equals(line.Substring(field.Length).Trim(), (value ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
