// Stand-in for the host framework's enums (Kies.Interface.Framework): automated-test actions, usage-report categories, playlist kinds.
namespace Kies.Interface.Framework
{
    public enum BATAction
    {
        ADDITEM,
        CREATEPLAYLIST,
        ADDITEMTOPLAYLIST,
        ADDITEMTOPLAYLIST_ALL,
        REMOVEALLITEM_PLAYLIST,
        MUSIC_PLAY,
        MUSIC_STOP,
        REMOVEITEM,
        REMOVEALLITEM,
        SHOW_DUPLICATE_LIST,
        SHOW_ALLITEM_LIST
    }

    public enum BATErrorCode
    {
        BAT_TEST_SUCCEEDED,
        BAT_TEST_FAILED
    }

    public enum CRM_Category
    {
        BUTTON,
        LIST_VIEW_CHANGE,
        Menu_Action,
        PC,
        SendToCRM
    }

    public enum PCMusicAction
    {
        ALLSONGS,
        PLAYLIST,
        SMARTPLAYLIST,
        ListView,
        ThumbnailView,
        DetailView,
        PlayMusic,
        ShowSongInfo,
        PC_VIEWLYRIC,
        PC_DELLYRIC
    }

    public enum EPlaylistType
    {
        User,
        Smart,
        AutoPlaylist
    }
}
