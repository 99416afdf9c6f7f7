/*
 * Connects this music view model to the player, which records the plugin that owns it. It gives
 * the player this plugin's play-list provider, reacts to the player's played, paused, ended,
 * failed, repeat and play-list events, and keeps a PlayState column in the song rows, the group
 * rows and the music database in step with what is playing. Playback starts in Play, which points
 * the player at PlayListProvider, plays by index, applies the row's equalizer and shows title and
 * artist. Album play instead builds a provider over a filtered view and sets _isAlbumPlayMode,
 * which RefreshPlayList, OnItemSelectionChanged and Player_Played all check. Load, unload, task
 * and delete overrides attach or detach the provider depending on whether the player is busy and
 * which plugin owns it. InitializePlayList must run before any lyrics request, since it creates
 * the lyrics communicator and ties its completion events to the two reset events.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Kies.Interface.Database;
using Kies.Interface.Device;
using Kies.Interface.Framework;
using Kies.Interface.MainUI;
using Kies.Interface.Multimedia;
using Kies.Interface.Multimedia.DRM;
using Kies.Interface.Multimedia.MediaPlay;
using Kies.Interface.Util;
using Kies.Locale.Resources;
using Kies.MVVM;
using Kies.Plugin.ContentsManagerLib;
using Kies.Plugin.MusicManager.Popup;
using Kies.UI.Controls;
using Kies.UI.Dialogs;

#pragma warning disable CS1591
namespace Kies.Plugin.MusicManager
{
    public partial class MusicManagerVM : ContentsManagerBaseVM, IRichInfoArea
    {
        private Visibility _VisibilityLyrics = Visibility.Collapsed;
        private Visibility _AnalyzeMoodMenuVisibility = Visibility.Collapsed;
        /// <summary>
        /// Set by AddMediaItemsWorker from the selected group's GroupName before the base add runs;
        /// when no usable group is selected it keeps its previous value.
        /// </summary>
        public string MusicgroupName = "";

        #region ㅏvm 상속 
        #region AnalyzeMoodCommand
        /// <summary>
        /// Enabled only when exactly one item is selected and the view is not Thumbnail; a non-null
        /// SelectedItem with an empty SelectedItems collection still gives false.
        /// </summary>
        public bool AnalyzeMoodCommand_CanExecute(object sender)
        {
            if ((SelectedItem == null) || (SelectedItems.Count > 1) || (MusicListView == MusicListView.Thumbnail))
            {
                return false;
            }
            if (SelectedItems.Count == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs two popups in order: the first collects the conditions, and the second builds the
        /// mood playlist from them using this view model.
        /// </summary>
        public void AnalyzeMoodCommand_Execute(object sender)
        {
            if (SelectedItem != null)
            {
                // Stops before any dialog opens when the selected song's file is not found.
                bool bFileExist = CheckFileExist(GetFilePath((SelectedItem as DataRowView)), true);
                if (!bFileExist)
                {
                    return;
                }
                GetSimilarSongConditionDlg conditionDlg = new GetSimilarSongConditionDlg();
                GetSimilarSongConditionDlgVM conditionVM = new GetSimilarSongConditionDlgVM(this);
                conditionDlg.DataContext = conditionVM;
                // A false result from the condition popup ends the command, so the second dialog
                // is never built.
                if (!KiesPopupFrame.Show(Application.Current.MainWindow, conditionDlg, Res.MNU_NewMoodPlaylist))
                {
                    return;
                }
                MakeSimilarSongDlg similarSongDlg = new MakeSimilarSongDlg();
                // When the limit box is unchecked, int.MaxValue is passed, so the song count is
                // effectively unbounded; the chosen property index also comes from the first
                // dialog.
                MakeSimilarSongDlgVM similarSongVM = new MakeSimilarSongDlgVM(this, conditionVM.limitCheked ? conditionVM.LimitDetailText : int.MaxValue, conditionVM.LimitPropertySelectedIndex);
                similarSongDlg.DataContext = similarSongVM;
                KiesPopupFrame.Show(Application.Current.MainWindow, similarSongDlg, Res.MNU_NewMoodPlaylist);
            }
        }
        #endregion

        #region PreviewKeyDownCommand
        /// <summary>
        /// Built on first read and reused afterwards; it can always execute, and its execute
        /// handler has an empty body.
        /// </summary>
        public ICommand PreviewKeyDownCommand
         {
            get
            {
                if (_PreviewKeyDownCommand == null)
                {
                    _PreviewKeyDownCommand = new RelayCommand(PreviewKeyDownCommand_Execute, x => true);
                }
                return _PreviewKeyDownCommand;
            }
        }

        public void PreviewKeyDownCommand_Execute(object sender)
        {
        }
        #endregion

        #region PreviewMouseDownCommand
        public ICommand PreviewMouseDownCommand
        {
            get
            {
                if (_PreviewMouseDownCommand == null)
                {
                    _PreviewMouseDownCommand = new RelayCommand(PreviewMouseDownCommand_Execute, x => true);
                }
                return _PreviewMouseDownCommand;
            }
        }

        /// <summary>
        /// Gives keyboard focus to the list when a mouse button goes down on a MultiDragListView;
        /// other sources and non-mouse arguments are ignored.
        /// </summary>
        public void PreviewMouseDownCommand_Execute(object sender)
        {
            MouseButtonEventArgs mouseEventArgs = sender as MouseButtonEventArgs;

            if (mouseEventArgs != null)
            {
                MultiDragListView listviewElement = mouseEventArgs.Source as MultiDragListView;
                if (listviewElement != null)
                {
                    listviewElement.Focus();
                }
            }
        }
        #endregion

        #endregion

        #region IRichInfoArea Members
        private double ScaleSliderSavedWidth = 148;
        #endregion

        #region Visibility
        /// <summary>
        /// The list starts in Detail view, which several handlers below test before rebuilding the
        /// group table or playing an album.
        /// </summary>
        MusicListView _MusicListView = MusicListView.Detail;

        private Visibility _ThumbnailViewVisibility = Visibility.Collapsed;
        private Visibility _GroupTabVisibility = Visibility.Collapsed;
        private Visibility _DetailViewVisibility = Visibility.Collapsed;
        private Visibility _SearchResultViewVisibility = Visibility.Collapsed;
        private Visibility _SearchNoResultViewVisibility = Visibility.Collapsed;
        #endregion

        private double _ContentsAreaMinWidth = 560;
        private double _RichInfoViewWidthDefaultValue = 160;
        private double _ThumbnailSliderValue = 178.5;
        private Visibility _IsDemoMode = Visibility.Collapsed;

        /// <summary>
        /// Leaves the duplicates view before the base transfer runs.
        /// </summary>
        protected override bool Callback_TransferToPC(CallbackInfo info)
        {
            ShowDuplicated = false;
            return base.Callback_TransferToPC(info);
        }

        /// <summary>
        /// initialize child variable
        /// </summary>
        /// <param name="musicManagerPlugin"></param>
        public MusicManagerVM(IPlugin musicManagerPlugin) : base(musicManagerPlugin, EContentsType.Music)
        {
            // The base already receives the Music contents type; this also marks the manager type
            // as Music.
            Type = ManagerType.Music;
        }

        readonly double _richInfoMinWidth = 160;

        /// <summary>
        /// Each is signalled by a lyrics completion handler attached in InitializePlayList; as
        /// auto-reset events, each Set releases one waiter and then resets.
        /// </summary>
        AutoResetEvent _AddLyricsResetEvent = new AutoResetEvent(false);
        AutoResetEvent _RemoveLyricsResetEvent = new AutoResetEvent(false);

        public override void OnPluginLoaded()
        {
            // A playing player keeps its current list. When it is idle, the provider is assigned
            // whenever this plugin has one, differs from the player's, or the player has none, so
            // a stopped player follows the list of the plugin just loaded.
            if (!Player.IsPlaying)
            {
                if (PlayListProvider != null || Player.PlayListProvider != PlayListProvider || Player.PlayListProvider == null)
                {
                    Player.PlayListProvider = PlayListProvider;
                }
            }
            ShowDuplicated = false;
            base.OnPluginLoaded();

            // Runs after the base load, so the sort type and lyrics visibility are read once the
            // base setup is done.
            GetSortType();
            CheckLyricsVisibility();
            Sortupdate = true;
        }

        /// <summary>
        /// 데이타 테이블에 row 변경이 되었을때 call back
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void ItemsTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Row changes raised while items are being added are ignored entirely, including Add
            // actions that would otherwise reach the base handler.
            if (IsAddItemWorking)
            {
                return;
            }

            if (e.Row.RowState == DataRowState.Detached || e.Row.RowState == DataRowState.Deleted)
            {
                return;
            }

            try
            {
                // Marks a row change only when the row differs from the last one recorded. If
                // reading the previous row throws, for example because that row has since been
                // deleted, the catch treats the event as coming from a new row.
                if (_previousChangedRow == null || _previousChangedRow["FilePath"] != e.Row["FilePath"])
                {
                    _previousChangedRow = e.Row;
                    _isItemTableRowChanged = true;
                }
            }
            catch
            {
                _previousChangedRow = e.Row;
                _isItemTableRowChanged = true;
            }

            // An edit to an existing row asks for a list refresh only in Detail view. The flag is
            // then cleared, so a further edit triggers a refresh only after the check above sets
            // it again.
            if (e.Action == DataRowAction.Change && e.Row.RowState == DataRowState.Modified && _isItemTableRowChanged)
            {
                if (MusicListView == MusicListView.Detail)
                {
                    _isItemTableRowChanged = false;
                    IsNeedListViewRefresh = true;
                }
            }

            // Only Add actions reach the base handler, and bindings are told to re-read the list's
            // visibility after rows are added.
            if (e.Action == DataRowAction.Add)
            {
                base.ItemsTable_RowChanged(sender, e);
                OnPropertyChanged("MusicListViewVisibility");
            }
        }

        /// <summary>
        /// unload plugin
        /// </summary>
        public override void UnloadPlugin()
        {
            // The player is detached only when it is idle and still uses this plugin's provider; a
            // list that is playing, or one owned by another plugin, is left as it is.
            if (!Player.IsPlaying)
            {
                if (PlayListProvider != null && Player.PlayListProvider == PlayListProvider)
                {
                    Player.Source = null;
                    Player.ResetMediaPlayControl();
                    Player.PlayListProvider = null;
                }
            }

            ShowDuplicated = false;
            base.UnloadPlugin();

            // The flag is consumed once, so the duplicates view survives only the unload that set
            // it. Otherwise a shown duplicates view is replaced by the full table, and the search
            // is applied again.
            if (bGotoPluginAtDupllicate)
            {// 전체 music 탭에서 중복관리를 하고 탭을 이동한 경우만 false,
                bGotoPluginAtDupllicate = false;
            }
            else
            {
                if (bShowDuplicated)
                {
                    bShowDuplicated = false;
                    base.ItemsTable = MyContentsDB.ContentsDataTable;
                    OnSearchTextChanged();
                }
            }
        }

        public override void TaskProvider_Aborted(ITaskProvider obj)
        {
            // Gives the provider back when the player has no list, no current entry or no play
            // control.
            if (Player.PlayListProvider == null || string.IsNullOrEmpty(Player.PlayListProvider.Current) || Player.CurrentPlayControl == null)
            {
                Player.PlayListProvider = PlayListProvider;
            }

            base.TaskProvider_Aborted(obj);

            // Outside Detail view the group table is rebuilt, because the aborted task may already
            // have changed some items.
            if (MusicListView != MusicListView.Detail)
            {
                SetProfitMusicGroupTable();
            }
        }

        public override void TaskProvider_Completed(ITaskProvider obj)
        {
            // Same check as on abort, plus the case where another plugin owns an idle player, so
            // an idle player returns to this plugin's list once a task completes.
            if (Player.PlayListProvider == null || string.IsNullOrEmpty(Player.PlayListProvider.Current) || Player.CurrentPlayControl == null
                || (base.Plugin != Player.OwnerPlugin && !Player.IsPlaying))
            {
                Player.PlayListProvider = PlayListProvider;
            }

            base.TaskProvider_Completed(obj);
        }

        public override void OnItemSelectionChanged()
        {
            // Loads the selected song as the player's source without playing it, but only when the
            // player is idle, album play is off, and this plugin is the current one.
            if (SelectedItem != null && !Player.IsPlaying && !_isAlbumPlayMode && base.Plugin.PluginHost.PluginTree.CurrentPlugin == base.Plugin)
            {
                Player.Source = GetFilePath(SelectedItem as DataRowView);
            }

            if (SelectedItem != null)
            {
                // Set to true when an item is selected and false when none is.
                IsEmptyPlaceSelected = true;
            }
            else
            {
                IsEmptyPlaceSelected = false;
            }

            RequestRichInfo();
            base.OnItemSelectionChanged();
        }

        public override bool DelMediaFile(string filePath)
        {
            // The base result is returned unchanged; the player is only adjusted when the removed
            // file is its source and this plugin is current.
            bool isDeleted = base.DelMediaFile(filePath);

            if (base.Plugin.PluginHost.PluginTree.CurrentPlugin == base.Plugin && Player.Source == filePath)
            {
                Player.Close();
                Player.Source = null;

                if (Player.PlayListProvider != null)
                {
                    // Moves the source to the provider's current entry, so the player does not
                    // stay on the removed file.
                    Player.Source = Player.PlayListProvider.Current;
                }
            }

            return isDeleted;
        }

        /// <summary>
        /// Order matters: the group table and visibility are refreshed, the provider is handed back
        /// if this plugin owns the player, and the base completion runs before IsRefreshed is set
        /// and the test response is reported.
        /// </summary>
        public override void DeleteItemsWorkerThreadCompleted(ActionResponse response)
        {
            if (MusicListView != MusicListView.Detail)
            {
                SetProfitMusicGroupTable();
            }
            OnPropertyChanged("MusicListViewVisibility");

            if (Player.OwnerPlugin == base.Plugin)
            {
                Player.PlayListProvider = PlayListProvider;
            }

            base.DeleteItemsWorkerThreadCompleted(response);
            IsRefreshed = true;
            EndBatTest(response);
        }

        public override void AddMediaItemsWorker(object addMediaItemsParameter)
        {
            // Records the selected group's name in Detail view before the base add runs; deleted
            // or detached group rows are skipped because reading them would fail.
            if (MusicListView == MusicListView.Detail && MusicGroupSelectedItem != null)
            {
                DataRowView groupView = MusicGroupSelectedItem as DataRowView;
                if (groupView != null && groupView.Row.RowState != DataRowState.Deleted && groupView.Row.RowState != DataRowState.Detached)
                {
                    MusicgroupName = groupView.Row.Field<string>("GroupName");
                }
            }

            base.AddMediaItemsWorker(addMediaItemsParameter);
        }

        public override void DeleteItemsWorker(object deleteItemsParameter)
        {
            base.DeleteItemsWorker(deleteItemsParameter);

            // Dispatcher.Invoke blocks this worker until the UI thread runs the delegate at
            // ContextIdle priority. In the duplicates view, ItemsTable is set to the full table
            // first and then to a freshly built duplicate table.
            base.Plugin.Dispatcher.Invoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                if (ShowDuplicated)
                {
                    base.ItemsTable = MyContentsDB.ContentsDataTable;
                    base.ItemsTable = MyContentsDB.GetDuplicateItemsTable();
                }
            }));
        }

        /// <summary>
        /// Called once from Init: fills the playlists, then subscribes the player and play-list
        /// handlers, and the lyrics requests' Completed events before any request.
        /// </summary>
        public override void InitializePlayList()
        {
            base.InitializePlayList();
            Player.Played += Player_Played;
            Player.Paused += Player_Paused;
            Player.Ended += Player_Ended;
            Player.Failed += Player_Failed;
            Player.RepeatTypeChanged += Player_RepeatTypeChanged;
            Player.PlayList.NextItemPlayed += PlayList_NextItemPlayed;
            Player.PlayList.PrevItemPlayed += PlayList_PrevItemPlayed;
            Player.PlayList.SpecificItemPlayed += Player_SpecificItemPlayed;

            // The communicator is created here, so lyrics requests made before InitializePlayList
            // have nothing to send them.
            _lyricsCommunicator = new LyricsCommunicator(Plugin.PluginHost);
            _lyricsCommunicator.RequestAddLyricsCompleted += (parameter, isSuccess) => _AddLyricsResetEvent.Set();
            _lyricsCommunicator.RequestRemoveLyricsCompleted += (parameter, isSuccess) => _RemoveLyricsResetEvent.Set();
        }

        private void Player_Ended(IMediaPlayControl obj)
        {
            string filePath = obj.Source;
            // Looks the finished file up by key in the full contents table; files not in the table
            // leave the play count and play states unchanged.
            DataRow itemRow = MyContentsDB.ContentsDataTable.Rows.Find(filePath);

            if (itemRow != null)
            {
                ((IMusicDB)MyContentsDB).IncreasePlayCount(itemRow["FilePath"].ToString());
                ((IMusicDB)MyContentsDB).SetLastPlayedDateTime(itemRow["FilePath"].ToString());

                ResetPlayState();
            }
        }

        private void Player_RepeatTypeChanged(IPlayerControl obj, RepeatTypeEnum repeatType)
        {
             
            // Ignored unless this plugin owns the player. All and Folder turn next/previous back
            // on and give the player this plugin's list; Song turns them off; any other repeat
            // value leaves the buttons as they are.
            if( Player.OwnerPlugin == base.Plugin)
            {
                switch (repeatType)
                {
                    case RepeatTypeEnum.All:
                    case RepeatTypeEnum.Folder:
                        {
                            Player.IsEnableNextButton = true;
                            Player.IsEnablePrevButton = true;
                            Player.PlayListProvider = PlayListProvider;

                        }
                        break;
                    case RepeatTypeEnum.Song:
                        {
                            Player.IsEnableNextButton = false;
                            Player.IsEnablePrevButton = false;
                        }
                        break;
                }
            }
 
        }

        private void Player_Played(IMediaPlayControl obj)
        {
            string filePath = obj.Source;

            
            // All takeover logic runs only while this plugin is the current one in the plugin
            // tree; otherwise the handler just records the group and view for music further down.
            if (base.Plugin.PluginHost.PluginTree.CurrentPlugin == base.Plugin)
            {
                 
                // Another plugin started playback in list view, and the file is not the selected
                // song. This plugin takes over by playing the selected song, or the first entry
                // when nothing is selected; for example, with 5 songs and none selected, index 0
                // plays.
                if (Player.OwnerPlugin != base.Plugin && !IsThumbnailViewSelected && filePath != GetFilePath(SelectedItem as DataRowView))
                {
                    _isAlbumPlayMode = false;

                    if (Player.PlayListProvider == null)
                    {
                        Player.PlayListProvider = PlayListProvider;
                    }

                    // When the provider is empty, there is nothing to take over with, so any
                    // loaded source is closed and cleared.
                    if (PlayListProvider.Total > 0)
                    {
                        if (SelectedItem == null)
                        {
                           
                            Player.PlayListProvider.CurrentIndex = 0;
                        }
                        else
                        {
                            Player.PlayListProvider.CurrentIndex = PlayListProvider.GetIndexOf(SelectedItem as DataRowView);
                        }

                        filePath = Player.PlayListProvider.Current;
                        Play(PlayListProvider.GetDataView(Player.PlayListProvider.Current));
                    }
                    else if (Player.Source != null)
                    {
                        Player.Close();
                        Player.Source = null;
                    }
                }
                else if (Player.OwnerPlugin != base.Plugin && IsThumbnailViewSelected)
                {

   
                    _isAlbumPlayMode = true;
                    PlayAlbumPlaylist(MusicGroupSelectedItem as DataRowView);
                    filePath = Player.Source;
                }
            
                if ((Player.MediaType & MediaType.Music) == MediaType.Music)
                {
                    if (PlayListProvider != null)
                    {
                        // Leaving the thumbnail view while in album mode replaces the album
                        // provider with one over the whole list and ends album mode; in both
                        // branches the player's current index is then pointed at filePath.
                        if (Player.PlayListProvider == null || (_isAlbumPlayMode && !IsThumbnailViewSelected && Player.Source != filePath))
                        {
                            if (_isAlbumPlayMode && !IsThumbnailViewSelected)
                            {
                                _playListProvider = new MusicPlaylistProvider(ItemsTable.DefaultView);
                                _isAlbumPlayMode = false;
                            }
                            
                            Player.PlayListProvider = PlayListProvider;
                            Player.PlayListProvider.CurrentIndex = PlayListProvider.GetIndexOf(PlayListProvider.GetDataView(filePath));
                        }
                        else if (Player.PlayListProvider.CurrentIndex != PlayListProvider.GetIndexOf(PlayListProvider.GetDataView(filePath)))
                        {
                            Player.PlayListProvider.CurrentIndex = PlayListProvider.GetIndexOf(PlayListProvider.GetDataView(filePath));
                        }
                       
                        if (Player.OwnerPlugin != base.Plugin)
                        {
                            // This plugin claims ownership, so later owner checks, such as those
                            // in repeat changes and delete completion, treat it as the owner.
                            Player.OwnerPlugin = base.Plugin;
                        }

                        ShowDisplay(PlayListProvider.GetDataView(filePath));
                    }
                    DataRow itemRow = null;

                    // Find looks the row up by primary key and can throw, so a failed lookup
                    // leaves itemRow null and skips the state change.
                    try
                    {
                        itemRow = MyContentsDB.ContentsDataTable.Rows.Find(filePath);
                    }
                    catch (Exception e) //2018-09-13 패턴 진단에 따른 catch (Exception e) 추가
                    {
                        Trace.WriteLine(e.Message + e.StackTrace);
                    }

                    // The state is written only when it is not already Play, which avoids clearing
                    // and re-marking rows on every Played event.
                    if (itemRow != null && itemRow.Field<long>("PlayState") != (long)PlayStates.Play)
                    {    
                        SetPlayState(filePath, PlayStates.Play);
                    }

                    // Records which playlist was selected when music started.
                    PlayedPlaylist = SelectedPlaylist;
                }
            }
            else if (((Player.MediaType & MediaType.Video) == MediaType.Video) && base.Plugin.PluginHost.PluginTree.CurrentPlugin == base.Plugin)
            {
                Player.Close();
                Player.Source = null;
                Player.PlayListProvider = PlayListProvider;
            }


            if ((Player.MediaType & MediaType.Music) == MediaType.Music)
            {
                // For any music playback, whether or not this plugin is current, the group and
                // view in use are remembered.
                PlayedGroupSelected = MusicGroupSelectedItem;
                PlayedListView = MusicListView;
            }

        }

        private void Player_Failed(IMediaPlayControl obj, Exception e)
        {
            // Clears every play mark and the title text, so a failed file does not stay shown as
            // playing.
            ResetPlayState();
            Player.DisplayMessageMain = string.Empty;
        }

        private void Player_Paused(IMediaPlayControl obj)
        {
            // Pauses from another plugin's list are ignored, so this plugin's rows are marked only
            // for its own list.
            if (Player.PlayListProvider == PlayListProvider)
            {
                string filePath = obj.Source;
                SetPlayState(filePath, PlayStates.Pause);
            }
        }

        private void PlayList_PrevItemPlayed(IPlayListControl arg1, string source)
        {

            // For this plugin's own list, a zero duration after the move means the file could not
            // be opened, so the source is cleared instead of displayed. For example, if
            // Player.Total is 0 ms, nothing is shown and no play action is logged.
            if (Player.PlayListProvider == PlayListProvider)
            {
                if (PlayListProvider != null)
                {
                    DataRowView dataView = PlayListProvider.GetDataView(source);

                    if (!CheckDRMLicenseExpired(dataView))
                    {
                        if (Player.Total > TimeSpan.FromMilliseconds(0))
                        {
                            ShowDisplay(dataView);
                            base.Plugin.PluginHost.CRMManager.AddAction(CRM_Category.SendToCRM, PCMusicAction.PlayMusic, Path.GetExtension(Player.Source), true);
                        }
                        else
                        {
                            Player.Source = null;
                        }
                    }
                }
            }
                
            else if (Player.PlayListProvider != null && Player.PlayListProvider is MusicPlaylistProvider)
            {
                DataRowView dataView = (Player.PlayListProvider as MusicPlaylistProvider).GetDataView(source);

                if (!CheckDRMLicenseExpired(dataView))
                {
                    ShowDisplay(dataView);
                    base.Plugin.PluginHost.CRMManager.AddAction(CRM_Category.SendToCRM, PCMusicAction.PlayMusic, Path.GetExtension(Player.Source), true);
                }
                       
            }
        }

        private void PlayList_NextItemPlayed(IPlayListControl arg1, string source)
        {
            // Same handling as the previous-item handler, but for a forward move.
            if(Player.PlayListProvider==PlayListProvider)
            { 
            if (PlayListProvider != null)
            {
                DataRowView dataView = PlayListProvider.GetDataView(source);

                if (!CheckDRMLicenseExpired(dataView))
                {
                    if (Player.Total > TimeSpan.FromMilliseconds(0))
                    {
                        ShowDisplay(dataView);
                        base.Plugin.PluginHost.CRMManager.AddAction(CRM_Category.SendToCRM, PCMusicAction.PlayMusic, Path.GetExtension(Player.Source), true);
                    }
                    else
                    {
                        Player.Source = null;
                    }
                }
            }
            }
            else if (Player.PlayListProvider != null && Player.PlayListProvider is MusicPlaylistProvider)
            {
                DataRowView dataView = (Player.PlayListProvider as MusicPlaylistProvider).GetDataView(source);

                if (!CheckDRMLicenseExpired(dataView))
                {
                    ShowDisplay(dataView);
                    base.Plugin.PluginHost.CRMManager.AddAction(CRM_Category.SendToCRM, PCMusicAction.PlayMusic, Path.GetExtension(Player.Source), true);

                }
                
            }
        }
        /// <summary>
        /// Returns false for a null, detached or deleted row, and for rows whose DRMProperty is 0;
        /// those rows are not written. For a DRM row, it returns true when DRMManager finds no
        /// license for the file, and stores that result in IsLicenseExpired.
        /// </summary>
        public bool CheckDRMLicenseExpired(DataRowView dataRowView)
        {
            if (dataRowView == null || dataRowView.Row.RowState == DataRowState.Detached || dataRowView.Row.RowState == DataRowState.Deleted)
            {
                return false;
            }
            EMediaProperty drmProperty = (EMediaProperty)((int)dataRowView.Row.Field<long>("DRMProperty"));
            bool bRet = false;

            if (drmProperty != 0)
            {
                bRet = !DRMManager.IsLicenseExist(dataRowView.Row.Field<string>("FilePath"));
                SetDataRowValue(dataRowView, "IsLicenseExpired", bRet);
            }
            return bRet;
        }
        private void Player_SpecificItemPlayed(IPlayListControl arg1, int index, string source)
        {
            // In list view, the play-list index is used as the list's selected index; in thumbnail
            // view the selection is left alone.
            if (!IsThumbnailViewSelected)
            {
                SelectedIndex = index;
            }

            if (PlayListProvider != null)
            {
                DataRowView dataView = PlayListProvider.GetDataView(source);

                if (!CheckDRMLicenseExpired(dataView))
                {
                    ShowDisplay(dataView);
                }
            }
        }

        private bool Play(DataRowView data)
        {
            // Returns false without touching the player when there is no provider, or when the row
            // is missing or removed.
            if (PlayListProvider == null || data == null || data.Row.RowState == DataRowState.Deleted || data.Row.RowState == DataRowState.Detached)
            {
                return false;
            }
            
            // Adds the View-menu entry for jumping to the playing song each time playback is
            // attempted.
            base.Plugin.PluginHost.MainMenu.SetMenuCommand(Res.MNU_View, Res.MNU_MoveToPlayingMusic, MovePlayingItemCommand);

            if (Player.PlayListProvider != PlayListProvider)
            {
                Player.PlayListProvider = PlayListProvider;
            }
            
            int index = PlayListProvider.GetIndexOf(data);
            // int.Parse throws when the Equalizer cell does not hold an integer, and this happens
            // before anything is played.
            int playingEqualizer = int.Parse(data["Equalizer"].ToString());

            // Indexes outside the provider's range return false with nothing played or logged.
            if (PlayListProvider.FirstIndex <= index && index <= PlayListProvider.LastIndex)
            {
                bool isSuccess = Player.PlayAt(index, base.Plugin);

                // The license is checked after the play attempt, so the row's IsLicenseExpired is
                // refreshed either way; the result only decides whether the failure message is
                // shown.
                bool isExpired = CheckDRMLicenseExpired(data);

                if (isSuccess)
                {
                    Player.SetMusicEqualizer(playingEqualizer);
                    ShowDisplay(data);

                    // play 시에 
                    if (Player.Total == TimeSpan.FromMilliseconds(0))
                    {
                        Player.Source = null;
                    }
                }
                else
                {
                    if (isExpired)
                    {
                        // The message box is raised through the plugin dispatcher, so Play may be
                        // called from a worker thread, as the test entry point does.
                        base.Plugin.Dispatcher.Invoke(new Action(() =>
                        {
                            Kies.UI.Dialogs.KiesMessageBox.Show(Kies.Locale.Resources.Res.MSG_InvalidDRMFilePlay, Kies.Locale.Resources.Res.MNU_Notice);
                        }));
                    }

                    ResetPlayState();
                    Player.DisplayMessageMain = string.Empty;
                }

                // The play action is logged for every in-range attempt, whether or not it
                // succeeded.
                base.Plugin.PluginHost.CRMManager.AddAction(CRM_Category.SendToCRM, PCMusicAction.PlayMusic, Path.GetExtension(Player.Source), true);
                return isSuccess;
            }

            return false;
        }

        /// <summary>
        /// True while the player plays this plugin's music.
        /// </summary>
        public bool IsPlaying
        {
            get { return Player.IsPlaying && Player.OwnerPlugin == base.Plugin; }
        }

        public void PauseCommand_Execute()
        {
            Player.Pause();
        }

        public void PlayCommand_Execute()
        {
            Player.Play();
        }

        /// <summary>
        /// Plays the group's songs from a snapshot, so later filtering of the list does not change
        /// what is playing.
        /// </summary>
        public void PlayAlbumPlaylist(DataRowView group)
        {
            if (group == null)
                return;

            // The filter names the column after the current MusicGroupType value and escapes the
            // group name. For example, a type named Album and the group X give Album='X'.
            DataView dv = ItemsTable.AsDataView();
            dv.RowFilter = Enum.GetName(typeof(MusicGroupType), MusicGroupType) + "='" + base.Plugin.PluginHost.CoreDBManager.MakeArgumentForEqualStatement(group.Row.Field<string>("GroupName")) + "'";
            _playListProvider = new MusicPlaylistProvider(dv, true);
            // Starts at the first song in the filtered view.
            Play(PlayListProvider.GetDataView(0));
        }

        /// <summary>
        /// Rebuilds the list's provider over ItemsTable.DefaultView after a sort or filter. The
        /// player takes it when it used the old one or is idle; album play keeps its snapshot.
        /// </summary>
        public void RefreshPlayList()
        {
            // Album play keeps its own provider, and without a table there is nothing to build
            // from.
            if (_isAlbumPlayMode || ItemsTable == null)
                return;

            // Read before the field is replaced, because afterwards the old provider can no longer
            // be compared.
            bool isPlayerList = Player.PlayListProvider == _playListProvider;
            _playListProvider = new MusicPlaylistProvider(ItemsTable.DefaultView);
            if (isPlayerList || !Player.IsPlaying)
            {
                Player.PlayListProvider = PlayListProvider;
                // Finds the player's current source again in the new order, so the current index
                // stays on the same song after sorting.
                PlayListProvider.CurrentIndex = PlayListProvider.GetIndexOf(PlayListProvider.GetDataView(Player.Source));
            }
        }

        public void BATMusicPlay(string file, ActionResponse response)
        {
            // Forces list playback so the test plays from the full list, and reports success or
            // failure through EndBatTest.
            _isAlbumPlayMode = false;
            response.Parameter.ErrorCode = Play(PlayListProvider.GetDataView(file)) ? BATErrorCode.BAT_TEST_SUCCEEDED : BATErrorCode.BAT_TEST_FAILED;
            EndBatTest(response);
        }

        public void BATMusicStop()
        {
            Player.Stop();
            ResetPlayState();
            ActionResponse response = new ActionResponse();
            // The result is read from the player's state after Stop, so a stop that did not take
            // effect is reported as a failure.
            response.Parameter.ErrorCode = Player.CurrentPlayState == PlayStates.Stop ? BATErrorCode.BAT_TEST_SUCCEEDED : BATErrorCode.BAT_TEST_FAILED;
            EndBatTest(response);
        }

        public void SetPlayState(string filePath, PlayStates playState)
        {
            // Play first clears earlier marks through ResetPlayState, so the new song is the one
            // marked; Pause and Stop only overwrite this file's row.
            if (playState == PlayStates.Play)
            {
                ResetPlayState();
            }

            SetDataRowValue(filePath, "PlayState", playState);

            RefreshThumbnailPlayState();
        }
        
        public void RefreshThumbnailPlayState()
        {
            // Works only in thumbnail view. All group marks are cleared, then the state of the
            // first non-stopped song is copied to its group; for example, a paused song in group A
            // gives group A's row Pause.
            if ( MusicGroupTable != null && MusicListView==MusicListView.Thumbnail)  
            {
                DataRow[] results = MusicGroupTable.Select("PlayState<>" + ((int)PlayStates.Stop));

                foreach (DataRow eachResultRow in results)
                {

                    eachResultRow["PlayState"] = (int)PlayStates.Stop;
                }
                if (ItemsTable != null)
                {
                    var playResults = ItemsTable.Select("PlayState<>" + ((int)PlayStates.Stop));
                    if ((playResults != null) && (playResults.Length > 0))
                    {
                        string groupName = playResults[0].Field<string>(MusicGroupType.ToString());
                        
                        var groupResults = MusicGroupTable.Select("GroupName='" + base.Plugin.PluginHost.CoreDBManager.MakeArgumentForEqualStatement(groupName) + "'");
                        if ((groupResults != null) && (groupResults.Length > 0))
                        {
                            groupResults[0]["PlayState"] = playResults[0]["PlayState"];
                            Console.WriteLine("지금 재생되는 앨범은 " + MusicGroupType.ToString() + "  :  " + groupResults[0]["GroupName"].ToString());
                        }
                    }
                }
            }
 

        }

        public void ResetPlayState()
        {
            // Song rows in ItemsTable are cleared here only for a user playlist; for other tables
            // the clearing is done by the database call at the end.
            if (IsUserPlaylistSelected)
            {
                if (ItemsTable != null && ItemsTable.Columns.Contains("PlayState"))
                {
                    DataRow[] results = ItemsTable.Select("PlayState<>" + ((int)PlayStates.Stop));

                    foreach (DataRow eachResultRow in results)
                    {
                        eachResultRow["PlayState"] = (int)PlayStates.Stop;
                    }
                }
            }

            // Group rows are cleared only in thumbnail view and only when the table has a
            // PlayState column.
            if (MusicListView == MusicListView.Thumbnail)
            {
                if (MusicGroupTable != null && MusicGroupTable.Columns.Contains("PlayState"))
                {
                    DataRow[] groupResults = MusicGroupTable.Select("PlayState<>" + ((int)PlayStates.Stop));

                    foreach (DataRow groupResultRow in groupResults)
                    {
                        groupResultRow["PlayState"] = (int)PlayStates.Stop;
                    }
                }
            }

            if (MyContentsDB != null)
            {
                ((IMusicDB)MyContentsDB).ResetPlayState();
            }
        }

        private void ShowDisplay(DataRowView data)
        {
            if (data != null)
            {
                // Removed rows are skipped, because reading their fields would throw.
                if (data.Row.RowState == DataRowState.Detached || data.Row.RowState == DataRowState.Deleted)
                {
                    return;
                }

                string title = data["Title"] as string;
                string artist = data["Artist"] as string;

                // The title text changes only when this row is the player's source; for example,
                // Title A and Artist B give "A | B". The row is marked Play either way.
                if (Player.Source == data["FilePath"] as string)
                {
                    Player.DisplayMessageMain = string.Format(@"{0} | {1}", title, artist);
                }

                SetPlayState(data.Row.Field<string>("FilePath"), PlayStates.Play);
            }
        }
    }
}
#pragma warning restore CS1591
