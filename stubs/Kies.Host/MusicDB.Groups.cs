// Stand-in for the host's library database, grouped views (IMusicDB): album, artist and genre tiles and the duplicate songs, computed from the library's rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kies.Interface.Database;
using Kies.Interface.Multimedia.MediaPlay;
using Kies.Plugin.ContentsManagerLib;

namespace Kies.Host
{
    public partial class MusicDB
    {
        public DataTable GetMusicGroupTable(MusicGroupType groupType, string searchText, bool searchTextChanged)
        {
            return CreateGroupTable(_music.Select(GetSearchFilter(searchText)), groupType);
        }

        public DataTable GetPlaylistMusicGroupTable(string playlistName, MusicGroupType groupType, string searchText, bool searchTextChanged)
        {
            return CreateGroupTable(CopyRows(GetPlaylistRows(playlistName)).Select(GetSearchFilter(searchText)), groupType);
        }

        /// <summary>
        /// rowFilter is the song list's current filter (the playlist's conditions and the search); a limited
        /// playlist's first limitedItemCount songs are grouped, otherwise every matching song.
        /// </summary>
        public DataTable GetSmartPlaylistMusicGroupTable(string playlistName, string rowFilter, MusicGroupType groupType, int limitedItemCount, bool searchTextChanged)
        {
            SmartPlaylistProperty property = GetSmartPlaylistProperty(playlistName);
            DataTable songs = property.IsCheckLimit ? CopyRows(GetSmartPlaylistRows(property, limitedItemCount)) : _music;
            return CreateGroupTable(songs.Select(rowFilter), groupType);
        }

        /// <summary>
        /// The songs that share title, artist and album with another song, next to each other.
        /// </summary>
        public DataTable GetDuplicateItemsTable()
        {
            return CopyRows(_music.Rows.Cast<DataRow>()
                .Where(r => ((string)r["Title"]).Trim().Length > 0)
                .GroupBy(r => string.Join("\n", new[] { "Title", "Artist", "Album" }.Select(c => ((string)r[c]).Trim().ToUpperInvariant())))
                .Where(g => g.Count() > 1)
                .OrderBy(g => g.Key)
                .SelectMany(g => g));
        }

        /// <summary>
        /// One row per group: GroupName and a column named after the group type (the songs' value), the album's
        /// artist (GroupArtist), the first cover art, PlayState (Play or Pause while one of its songs is), and the
        /// numbers of songs and albums with their playing time.
        /// </summary>
        private static DataTable CreateGroupTable(IEnumerable<DataRow> rows, MusicGroupType groupType)
        {
            string column = Enum.GetName(typeof(MusicGroupType), groupType);
            DataTable groups = new DataTable("MusicGroup");
            groups.Columns.Add("GroupName", typeof(string));
            groups.Columns.Add(column, typeof(string));
            groups.Columns.Add("GroupArtist", typeof(string));
            groups.Columns.Add("AlbumArt", typeof(byte[]));
            groups.Columns.Add("PlayState", typeof(long));
            groups.Columns.Add("SongCount", typeof(int));
            groups.Columns.Add("AlbumCount", typeof(int));
            groups.Columns.Add("Duration", typeof(TimeSpan));
            if (groupType == MusicGroupType.None)
            {
                return groups;
            }

            foreach (IGrouping<string, DataRow> group in rows.GroupBy(r => (string)r[column], StringComparer.CurrentCultureIgnoreCase).OrderBy(g => g.Key))
            {
                DataRow first = group.First();
                DataRow art = group.FirstOrDefault(r => r["AlbumArt"] != DBNull.Value);
                long playState = group.Select(r => (long)r["PlayState"]).DefaultIfEmpty((long)PlayStates.Stop).Max();
                groups.Rows.Add(
                    group.Key,
                    group.Key,
                    groupType == MusicGroupType.Album && ((string)first["AlbumArtist"]).Length > 0 ? first["AlbumArtist"] : first["Artist"],
                    art == null ? DBNull.Value : art["AlbumArt"],
                    playState,
                    group.Count(),
                    group.Select(r => (string)r["Album"]).Distinct(StringComparer.CurrentCultureIgnoreCase).Count(),
                    group.Aggregate(TimeSpan.Zero, (total, r) => total + (TimeSpan)r["Duration"]));
            }
            groups.AcceptChanges();
            return groups;
        }

        private static string GetSearchFilter(string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                return string.Empty;
            }
            StringBuilder value = new StringBuilder();
            foreach (char c in searchText)
            {
                value.Append("*%[]".IndexOf(c) >= 0 ? "[" + c + "]" : c == '\'' ? "''" : c.ToString());
            }
            return string.Format("Title LIKE '%{0}%' OR Album LIKE '%{0}%' OR Artist LIKE '%{0}%' OR Genre LIKE '%{0}%'", value);
        }
    }
}
