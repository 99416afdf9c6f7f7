// Stand-in for the host's library database contracts (Kies.Interface.Database): the contents table, playlists and group tables.
using System.Data;
using Kies.Interface.Framework;
using Kies.Plugin.ContentsManagerLib;

namespace Kies.Interface.Database
{
    public enum EContentsType
    {
        Music
    }

    public enum MusicGroupType
    {
        None,
        Album,
        Artist,
        Genre
    }

    public interface IMediaDB
    {
        DataTable ContentsDataTable { get; }
        DataTable PlaylistTable { get; }

        bool AddItem(string filePath);
        bool DeleteItem(string filePath);
        DataTable GetDuplicateItemsTable();
        DataTable GetPlaylistTable(string playlistName);
        bool AddPlaylist(string playlistName, EPlaylistType playlistType);
        bool AddSmartPlaylist(SmartPlaylistProperty property);
        bool DeletePlaylist(string playlistName);
        bool RenamePlaylist(string playlistName, string newPlaylistName);
        bool AddPlaylistItems(string playlistName, string[] filePaths);
        bool DeletePlaylistItems(string playlistName, string[] filePaths);
        bool SetDataRowValue(string filePath, string columnName, object newValue);
        SmartPlaylistProperty GetSmartPlaylistProperty(string playlistName);
        bool UpdateTable();
    }

    public interface IMusicDB : IMediaDB
    {
        DataRow GetDataRow(string filePath);
        void IncreasePlayCount(string filePath);
        void SetLastPlayedDateTime(string filePath);
        void ResetPlayState();
        void SetPlaylistRefresh(string playlistName);
        DataTable GetSmartPlaylistTable(string playlistName, ref int totalItemCount);
        DataTable GetMusicGroupTable(MusicGroupType groupType, string searchText, bool searchTextChanged);
        DataTable GetSmartPlaylistMusicGroupTable(string playlistName, string rowFilter, MusicGroupType groupType, int limitedItemCount, bool searchTextChanged);
        DataTable GetPlaylistMusicGroupTable(string playlistName, MusicGroupType groupType, string searchText, bool searchTextChanged);
        void AddRichInfoXMLInfo(string id, string xml);
    }
}
