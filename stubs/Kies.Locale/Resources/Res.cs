// Stand-in for the host's localized string table (Kies.Locale.Resources.Res): the English strings the plug-in uses.
namespace Kies.Locale.Resources
{
    public static class Res
    {
        public static string MNU_AddFiles { get { return "Add files"; } }
        public static string MNU_AddFolder { get { return "Add folder"; } }
        public static string MNU_AddedDate { get { return "Date Added"; } }
        public static string MNU_Album { get { return "Album"; } }
        public static string MNU_AlbumArt { get { return "Album art"; } }
        public static string MNU_AlbumArtist { get { return "Album Artist"; } }
        public static string MNU_AllDisplay { get { return "Show All"; } }
        public static string MNU_AutoFitColumn { get { return "Auto Fit Columns"; } }
        public static string MNU_AutoUpdateMusicInfo { get { return "Update the music info automatically"; } }
        public static string MNU_BuyMusic { get { return "Buy Music"; } }
        public static string MNU_Cancel { get { return "Cancel"; } }
        public static string MNU_Change { get { return "Change..."; } }
        public static string MNU_ChooseMusicInfo { get { return "Choose the music info for each song"; } }
        public static string MNU_Confirm { get { return "Confirm"; } }
        public static string MNU_Date { get { return "Date"; } }
        public static string MNU_Delete { get { return "Delete"; } }
        public static string MNU_DeleteLyrics { get { return "Delete Lyrics"; } }
        public static string MNU_DetailWindowMinute { get { return "Minutes"; } }
        public static string MNU_DiscComposer { get { return "Composer"; } }
        public static string MNU_DiscInfoDiscNum { get { return "Disc No."; } }
        public static string MNU_DiscInfoEequalizer { get { return "Equalizer"; } }
        public static string MNU_DiscInfoMusicArtist { get { return "Artist"; } }
        public static string MNU_DiscInfoTrackNum { get { return "Track No."; } }
        public static string MNU_DiscOptBitrate { get { return "Bit Rate"; } }
        public static string MNU_Duplicate { get { return "Show Duplicate Songs"; } }
        public static string MNU_Edit { get { return "Edit"; } }
        public static string MNU_EditMusicInfo { get { return "Edit Music Info"; } }
        public static string MNU_EditName { get { return "Rename"; } }
        public static string MNU_File { get { return "File"; } }
        public static string MNU_FileFormat { get { return "File Format"; } }
        public static string MNU_FileSize { get { return "File Size"; } }
        public static string MNU_Genre { get { return "Genre"; } }
        public static string MNU_GetMusicInfo { get { return "Get Music Info"; } }
        public static string MNU_ImageFileFilter { get { return "Images (*.jpg;*.jpeg;*.png;*.bmp;*.gif)|*.jpg;*.jpeg;*.png;*.bmp;*.gif"; } }
        public static string MNU_ImportITunesPlayList { get { return "Import {0} Playlists"; } }
        public static string MNU_LastPlayDate { get { return "Last Played"; } }
        public static string MNU_LimitTo { get { return "Limit to"; } }
        public static string MNU_List { get { return "List"; } }
        public static string MNU_Lyrics { get { return "Lyrics"; } }
        public static string MNU_MoveToPlayingMusic { get { return "Go to Playing Song"; } }
        public static string MNU_Music { get { return "Music"; } }
        public static string MNU_NewMoodPlaylist { get { return "New Mood Playlist"; } }
        public static string MNU_NewMusicPlaylist { get { return "New Music Playlist"; } }
        public static string MNU_NewSmartMusicPlaylist { get { return "New Smart Music Playlist"; } }
        public static string MNU_Next { get { return "Next >"; } }
        public static string MNU_NotAssignedSearchResult { get { return "Do not assign"; } }
        public static string MNU_Notice { get { return "Notice"; } }
        public static string MNU_NumOfItems { get { return "Number of Items"; } }
        public static string MNU_OK { get { return "OK"; } }
        public static string MNU_PlayCount { get { return "Play Count"; } }
        public static string MNU_PlayingTime { get { return "Playing Time"; } }
        public static string MNU_Preference { get { return "Preference"; } }
        public static string MNU_Previous { get { return "< Previous"; } }
        public static string MNU_RecentlyImportedMusic { get { return "Recently Imported Music"; } }
        public static string MNU_Register { get { return "Register"; } }
        public static string MNU_RegisterLyrics { get { return "Register Lyrics"; } }
        public static string MNU_ResetColumn { get { return "Reset Columns"; } }
        public static string MNU_RevisionDate { get { return "Date Modified"; } }
        public static string MNU_Routee { get { return "Path"; } }
        public static string MNU_Score { get { return "Score"; } }
        public static string MNU_SearchLyrics { get { return "Search Lyrics"; } }
        public static string MNU_SearchResult { get { return "Search results"; } }
        public static string MNU_Similar { get { return "similar"; } }
        public static string MNU_SongCount { get { return "{0} songs"; } }
        public static string MNU_Thumbnail { get { return "Thumbnail"; } }
        public static string MNU_Time { get { return "Time"; } }
        public static string MNU_Title { get { return "Title"; } }
        public static string MNU_TransferDevice { get { return "Transfer to Device"; } }
        public static string MNU_View { get { return "View"; } }
        public static string MNU_ViewLyrics { get { return "View Lyrics"; } }
        public static string MNU_Year { get { return "Year"; } }
        public static string MSG_CancelAssignMusicInfo { get { return "Assigning music info was cancelled."; } }
        public static string MSG_CancelUpdateMusicInfo { get { return "Updating music info was cancelled."; } }
        public static string MSG_CompleteAssignMusicInfo { get { return "Music info has been assigned."; } }
        public static string MSG_CompleteUpdateMusicInfo { get { return "Music info has been updated."; } }
        public static string MSG_EmptyMusicLibrary { get { return "Your music library is empty. Add music files or a folder."; } }
        public static string MSG_Err_AudioConfig1 { get { return "No audio device could be initialised."; } }
        public static string MSG_Err_AudioConfig2 { get { return "Check your sound device settings and try again."; } }
        public static string MSG_ExistPlaylist { get { return "The playlist \"{0}\" already exists."; } }
        public static string MSG_FailRegisterLyrics { get { return "The lyrics could not be registered."; } }
        public static string MSG_FailUpdateMusicInfo { get { return "Could not update the music info of {0}."; } }
        public static string MSG_InvalidDRMFilePlay { get { return "This file is protected and has no valid licence, so it cannot be played."; } }
        public static string MSG_MakeMoodPlaylist { get { return "Make a playlist of songs with a mood similar to \"{0}\"."; } }
        public static string MSG_NOLyrics { get { return "This song has no lyrics."; } }
        public static string MSG_NoLyricsFound { get { return "No lyrics were found for this song."; } }
        public static string MSG_NoSearchResult { get { return "No results"; } }
        public static string MSG_NoSoundDeviceCaption { get { return "No Sound Device"; } }
        public static string MSG_ProcessUpdateMusicInf { get { return "Updating music info of {0} ({1}/{2})"; } }
        public static string MSG_Searching { get { return "Searching..."; } }
        public static string MSG_SelectGetMusicInfo { get { return "How do you want to get the music info of the selected songs?"; } }
        public static string MSG_SelectLyricsDelete { get { return "Delete the lyrics of the selected song?"; } }
        public static string MSG_UpdateMusicInfo { get { return "Updated the music info of {0}."; } }
    }
}
