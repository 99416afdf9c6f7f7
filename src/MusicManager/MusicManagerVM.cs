/*
 * Provides the music manager's commands for rating songs, adding, searching, viewing and deleting
 * lyrics, importing music info, jumping back to the playing track, switching the group type and
 * view mode, and setting the thumbnail sort order. Each command is a RelayCommand built on first
 * access. Each command's enable check and action reads the current selection through SelectedItems
 * and SelectedItem. Most actions first pass the selected files to CheckFileExist and stop when the
 * first one is missing. Lyrics jobs run on one background thread at a time through
 * StartLyricsThread. That thread sets IsThreadAlive, which blocks list refresh requests until it
 * finishes and asks for one refresh itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Controls;
using System.Windows.Input;
using Kies.Interface.Database;
using Kies.Interface.Framework;
using Kies.Interface.Multimedia;
using Kies.Interface.Multimedia.DRM;
using Kies.Interface.Multimedia.MediaPlay;
using Kies.Interface.Multimedia.Metadata;
using Kies.Interface.Util;
using Kies.Locale.Resources;
using Kies.MVVM;
using Kies.Plugin.ContentsManagerLib;
using Kies.Plugin.MusicManager.Popup;
using Kies.Plugin.MusicManager.ViewModel;
using Kies.Plugin.MusicManager.Views;
using Kies.Plugin.Popup;
using Kies.UI.Dialogs;
using System.Windows;
using Kies.Plugin.MusicManager.Properties;
using System.Threading;
using Kies.Interface.MainUI;

namespace Kies.Plugin.MusicManager
{
    public partial class MusicManagerVM : ContentsManagerBaseVM, IRichInfoArea
    {
        #region Variables
        /// <summary>
        /// Built on first read of ViewMusicInfoCommand and reused after that.
        /// </summary>
        private RelayCommand _ViewMusicInfoCommand = null;
        private bool _isItemTableRowChanged;
        private DataRow _previousChangedRow;
        private IDRMManager _drmManager;
        private RelayCommand _movePlayingItemCommand;
        private bool _IsEmptyPlaceSelected;
        private RelayCommand _RateStarCommand;
        private RelayCommand _RegisterLyricsCommand;
        private RelayCommand _SearchLyricsCommand;
        private RelayCommand _ViewLyricsCommand;
        private RelayCommand _DeleteLyricsCommand;
        private RelayCommand _KindofViewCommand;
        private bool _IsShowRatingContextMenu;
        private bool _IsShowLyricsContextMenu;
        private bool _IsShowLyricsHeaderMenu;

        private Visibility _SliderVisibility;

        bool _isAlbumPlayMode;

        bool _isAddComplete;
        bool _Sortupdate;

        /// <summary>
        /// Player and playlist state for this view model; the members below read Player rather than
        /// this field.
        /// </summary>
        IPlayerControl _player;
        MusicPlaylistProvider _playListProvider;

        Visibility _MusicListViewVisibility;
        Visibility _ListViewVisibility;

        private MusicDefaultView _MusicDefaultView;
        private bool _searchTextChanged;

        private DataTable _musicGroupTable;

        /// <summary>
        /// Group selection state for the grouped views; MovePlayingItemCommand_Execute sets
        /// MusicGroupSelectedItem to pick the group holding the playing track.
        /// </summary>
        public object _MusicGroupSelectedItem;
        public int _MusicGroupSelectedIndex;
        public IList _MusicGroupSelectedItems;


        private MusicGroupType _musicGroupType;
        private RichInfoViewVM _RichInfoViewVM;

        private bool _IsRichInfoViewOpened;
        private double _RichInfoViewWidth;

        private bool _isGroupTableChanging = false;

        private Visibility _MultiSelectedVisible;

        private RelayCommand _MusicManagerViewLoadedCommand;
        private RelayCommand _ThumbnailViewItemSelectionChangedCommand;
        private RelayCommand _RatingValueChangeCommand;

        private DataRowView GenreAndEqualizerTargetItem;

        private RelayCommand _genreToggleButtonClickedCommand;
        private RelayCommand _equalizerToggleButtonClickedCommand;
        private RelayCommand _genreContextMenuItemSelectedCommand;
        private RelayCommand _equalizerContextMenuItemSelectedCommand;

        private RelayCommand _GenreSelectionCheangedCommand;
        private RelayCommand _GenreEditCheangedCommand;
        private RelayCommand _EqualizerSelectionCheangedCommand;

        public ICommand _ComboBox_SelectionChanged;

        private RelayCommand _ThumbnailViewDoubleClickCommand;

        private RelayCommand _MusicGroupHomeCommand;
        private RelayCommand _MusicGroupPreviousCommand;
        private RelayCommand _MusicGroupNextCommand;
        private RelayCommand _MusicGroupPlayPauseCommand;

        private RelayCommand _BeforeSearchViewCommand;

        private RelayCommand _richInfoViewDragStartedCommand;
        private double _startWidthRichInfo;
        private RelayCommand _RichInfoViewDragCompletedCommand;
        private RelayCommand _RichInfoToggleButtonCommand;

        private RelayCommand _richInfoAnimationCompletedCommand;

        private RelayCommand _GenreMouseLeftButtonDown;
        private int _LastClickTickCount;
        private RelayCommand _buyMusicCommand;

        private static bool bGotoPluginAtDupllicate;
        private bool bShowDuplicated;
        private RelayCommand _showDuplicatedItemsCommand;
        private RelayCommand _showAllItemsCommand;
        private RelayCommand _AnalyzeMoodCommand;
        private RelayCommand _PreviewKeyDownCommand;
        private RelayCommand _PreviewMouseDownCommand;
        /// <summary>
        /// Progress counters for the running lyrics job. The worker thread writes them, and both
        /// the add and remove jobs use the same pair.
        /// </summary>
        private int _currentIndex;
        private int _totalCount;
        /// <summary>
        /// Each AddLyrics and RemoveLyrics call replaces its task provider and thread with new
        /// ones.
        /// </summary>
        private ITaskProvider _AddLyricsTaskProvider;
        private ITaskProvider _RemoveLyricTaskProvider;
        private Thread _AddLyricThread;
        private Thread _RemoveLyricsThread;
        private LyricsCommunicator _lyricsCommunicator;
        private RelayCommand _PauseCommand;
        /// <summary>
        /// True from the start of a lyrics job until its worker loop ends; while it is true, the
        /// IsNeedListViewRefresh setter ignores writes.
        /// </summary>
        private bool IsThreadAlive;
        private Thread _musicRegistrationInfoUpdateThread;
        private ITaskProvider _taskProvider;
        private bool _isMusicInfoUpdateCancel;
        private RichInfoAreaWidth _richInfoAreaWidthChanged;
        private RelayCommand _PreViewShortKeyCommand;
        private RelayCommand _EditRegistrationInfoCommand;
        #endregion


        #region Property

        #region MusicInfo

        /// <summary>
        /// Enabled only while at least one item is selected; the action is
        /// ViewMusicInfoCommand_Execute.
        /// </summary>
        public System.Windows.Input.ICommand ViewMusicInfoCommand
        {
            get
            {
                if (_ViewMusicInfoCommand == null)
                {
                    _ViewMusicInfoCommand = new RelayCommand(p => ViewMusicInfoCommand_Execute(p), p => ViewMusicInfoCommand_CanExecuted());
                }
                return _ViewMusicInfoCommand;
            }
        }

        /// <summary>
        /// Returns false when SelectedItems is null as well as when it is empty.
        /// </summary>
        public bool ViewMusicInfoCommand_CanExecuted()
        {
            if (this.SelectedItems != null && this.SelectedItems.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion


        /// <summary>
        /// Records where playback was started from. MovePlayingItemCommand_Execute reads
        /// PlayedPlaylist and PlayedListView to return to that place.
        /// </summary>
        public IPluginPlaylist PlayedPlaylist
        {
            get;
            set;
        }

        public object PlayedGroupSelected
        {
            get;
            set;
        }

        public int PlayedSelectedIndex
        {
            get;
            set;
        }

        public MusicListView PlayedListView
        {
            get;
            set;
        }

        public bool PlayedIsThumbnailView
        {
            get;
            set;
        }

        /// <summary>
        /// The host's DRM manager is fetched on the first read and cached, so later reads return
        /// the same instance.
        /// </summary>
        public IDRMManager DRMManager
        {
            get
            {
                if (_drmManager == null)
                {
                    _drmManager = this.Plugin.PluginHost.DRMManager.GetDRMManager();
                }
                return _drmManager;
            }
        }

        /// <summary>
        /// Built once; enabled through MovePlayingItemCommand_CanExecute.
        /// </summary>
        public ICommand MovePlayingItemCommand
        {
            get
            {
                if (_movePlayingItemCommand == null)
                {
                    _movePlayingItemCommand = new RelayCommand(MovePlayingItemCommand_Execute, MovePlayingItemCommand_CanExecute);
                }

                return _movePlayingItemCommand;
            }
        }

        /// <summary>
        /// Enabled only while something is playing or paused and the player's owner plugin is this
        /// plugin. If playback belongs to another plugin, or has stopped, the command is disabled.
        /// </summary>
        public bool MovePlayingItemCommand_CanExecute(object sender)
        {
            if (Player.CurrentPlayState != PlayStates.Stop && Player.OwnerPlugin == Plugin)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Goes back to where playback started: the plugin itself when PlayedPlaylist is null,
        /// otherwise the playlist with that name. It then restores the view mode and, in grouped
        /// modes, the group. Last, it selects and scrolls to the playing row.
        /// </summary>
        public void MovePlayingItemCommand_Execute(object sender)
        {
            if (PlayedPlaylist == null)
            {
                Plugin.PluginHost.PluginTree.GotoPlugin(Plugin);
            }
            else
            {
                Plugin.PluginHost.PluginTree.SelectPlaylist(Plugin, PlayedPlaylist.Name);
            }
            MusicListView = PlayedListView;

            // In any mode other than List, the group that holds the playing track is selected
            // first, and the view then drops to Detail.
            if (MusicListView != MusicListView.List)
            {
                // The group type's enum name doubles as the column name; MusicGroupType.Artist
                // gives "Artist", so the playing row's Artist value is matched against each
                // GroupName.
                string column = Enum.GetName(typeof(MusicGroupType), this.MusicGroupType);
                var db = MyContentsDB as IMusicDB;

                // GetDataRow is looked up by file path. If the playing source has no row in the
                // music DB, musicInfo is null and no group matches.
                DataRow musicInfo = db.GetDataRow(Player.Source);
                string previousGroup = musicInfo?.Field<string>(column);
                // If no group matches, the selection is left as it was.
                for (int i = 0; i < MusicGroupTable.DefaultView.Count; i++)
                {
                    if (previousGroup == MusicGroupTable.DefaultView[i]["GroupName"].ToString())
                    {
                        MusicGroupSelectedItem = MusicGroupTable.DefaultView[i];
                        break;
                    }
                }
                // Detail is set even when the recorded mode was Thumbnail, so the track row can be
                // selected and shown.
                MusicListView = MusicListView.Detail;
            }
            
           
            int index = 0;
            // Finds the position of the playing file in the sorted, filtered view. If nothing
            // matches, index ends up equal to Count.
            foreach (DataRowView data in this.ItemsTable.DefaultView)
            {
                if (data.Row["FilePath"].ToString() == Player.Source)
                    break;
                index++;
            }
            // Example: with 5 rows in the view and the match at position 2, SelectedIndex becomes
            // 2 and the list scrolls there. With no match, index is 5, the test fails, and neither
            // the selection nor the scroll position changes.
            if (ItemsTable.DefaultView.Count > index)
            {
                this.SelectedIndex = index;
                ScrollIntoView();
            }
        }

        /// <summary>
        /// Relies on MainView being a MusicManagerView. The list control ui_lsvList is scrolled to
        /// SelectedItem, so the selection must be set before this call.
        /// </summary>
        public void ScrollIntoView()
        {
            (Plugin.MainView as MusicManagerView).ui_lsvList.ScrollIntoView(SelectedItem);
        }

        /// <summary>
        /// The getter passes the base value through; only writes are filtered.
        /// </summary>
        public override bool IsNeedListViewRefresh
        {
            get
            {
                return base.IsNeedListViewRefresh;
            }
            set
            {
                // While a lyrics or music-info worker thread is alive, refresh requests are
                // dropped instead of queued; the worker asks for one refresh when it ends.
                if (!IsThreadAlive)
                {
                    base.IsNeedListViewRefresh = value;
                }
            }
        }

        #region Lyrics
        /// <summary>
        /// Raises the change notification on every set, even when the value is the same.
        /// </summary>
        public Visibility VisibilityLyrics
        {
            get
            {
                return _VisibilityLyrics;
            }
            set
            {
                _VisibilityLyrics = value;
                OnPropertyChanged("VisibilityLyrics");
            }
        }


        /// <summary>
        /// Ties the lyrics UI to the host's lyrics service: Collapsed while the service is
        /// unavailable, Visible otherwise.
        /// </summary>
        void CheckLyricsVisibility()
        {
            if (!this.Plugin.PluginHost.LyricsHelper.IsLyricsServiceAvailable)
            {
                VisibilityLyrics = System.Windows.Visibility.Collapsed;
            }
            else
            {
                VisibilityLyrics = System.Windows.Visibility.Visible;
            }
        }
        #endregion

        #region Music Info

        /// <summary>
        /// First opens a popup to choose how to get music info. If the popup returns a true
        /// DialogResult, the selected songs are imported either through a second list popup or
        /// straight away in automatic mode.
        /// </summary>
        public void ViewMusicInfoCommand_Execute(object sender)
        {
            if (this.SelectedItems != null)
            {
                if (this.SelectedItems.Count > 0)
                {
                    // Only the first selected item's existence result decides whether to go on.
                    // Every selected item, the first included, is also passed to CheckFileExist
                    // without the second argument, and those results are ignored. When
                    // SelectedItems is empty, the check is skipped and the popup still opens.
                    bool isExist = CheckFileExist(GetFilePath(this.SelectedItems[0] as DataRowView), true);
                    foreach (DataRowView currentItem in this.SelectedItems)
                    {
                        CheckFileExist(GetFilePath(currentItem));
                    }

                    if (!isExist)
                        return;
                }


                MusicInfoUpdate view = new MusicInfoUpdate();
                MusicInfoUpdateVM vm = new MusicInfoUpdateVM();


                view.DataContext = vm;
                KiesPopupFrame.Show(Application.Current.MainWindow, view, Kies.Locale.Resources.Res.MNU_GetMusicInfo);
                if (view.DialogResult)
                {
                    // The importer gets the whole selection and the DB. Both its completion and
                    // abort events lead to handlers that clear the loading animation.
                    ImportMusicInfoVM importVM = new ImportMusicInfoVM(this.SelectedItems, this.Plugin, this.MyContentsDB);
                    importVM.IsAutoUpdate = vm.IsAutoChecked;
                    importVM.IsUpdateFile = true;
                    importVM.MusicInfoUpdateCompleted += new Action<int, int, int, int>(vm_MusicInfoUpdateCompleted);
                    importVM.MusicInfoUpdateAborted += new Action<int, int, int, int>(vm_MusicInfoUpdateAborted);

                    // Manual mode shows the import list and refreshes the info pane only when that
                    // popup reports success. Automatic mode starts the import at once and keeps
                    // the loading animation on until a handler turns it off.
                    if (!vm.IsAutoChecked)
                    {
                        ImportMusicInfo importView = new ImportMusicInfo();
                        importView.DataContext = importVM;
                        importVM.InitMusicList();
                        bool isSuccess = KiesPopupFrame.Show(Application.Current.MainWindow, importView, Kies.Locale.Resources.Res.MNU_GetMusicInfo);
                        if (isSuccess)
                        {
                            // The second argument is true only in Thumbnail view grouped by
                            // Artist.
                            RichInfoViewVM.RefreshData(
                                        (DataRowView)this.SelectedItem,
                                        (this.MusicListView == MusicListView.Thumbnail && MusicGroupType == MusicGroupType.Artist));
                        }
                    }
                    else
                    {
                        importVM.Start();
                        this.ShowLoadingAnimation = true;
                    }
                }
            }
        }

        /// <summary>
        /// The counts are ignored; the handler only stops the loading animation started in
        /// automatic mode.
        /// </summary>
        void vm_MusicInfoUpdateAborted(int totalCount, int successCount, int failCount, int ignoreCount)
        {
            this.ShowLoadingAnimation = false;
        }

        /// <summary>
        /// Same as the abort handler: the counts are ignored and only the loading animation is
        /// stopped.
        /// </summary>
        void vm_MusicInfoUpdateCompleted(int totalCount, int successCount, int failCount, int ignoreCount)
        {
            this.ShowLoadingAnimation = false;
        }
        #endregion


        /// <summary>
        /// When SelectedItems is non-null, it alone decides what is rated. If it is empty, nothing
        /// is rated and SelectedItem is not used. SelectedItem is used only when SelectedItems is
        /// null.
        /// </summary>
        private void SetRating(int count)
        {
            if (this.SelectedItems != null)
            {
                if (this.SelectedItems.Count > 0)
                {
                    bool isExist = CheckFileExist(GetFilePath(this.SelectedItems[0] as DataRowView), true);
                    foreach (DataRowView currentItem in this.SelectedItems)
                    {
                        CheckFileExist(GetFilePath(currentItem));
                    }

                    if (!isExist)
                        return;
                }


                // Songs whose file check fails are skipped, and the rest are still rated. Each
                // rated song is saved on its own, so 3 songs cause 3 UpdateTable calls.
                foreach (DataRowView currentItem in this.SelectedItems)
                {
                    if (CheckFileExist(GetFilePath(currentItem)))
                    {
                        SetRating(currentItem, count);
                    }
                    
                }
            }
            else if (this.SelectedItem != null)//save
            {
                bool isExist = CheckFileExist(GetFilePath(this.SelectedItem as DataRowView), true);
                if (!isExist)
                    return;
                SetRating(this.SelectedItem as DataRowView, count);
            }
        }

        /// <summary>
        /// Writes the value into the row's Rating column, then UpdateTable persists the change in
        /// the contents DB.
        /// </summary>
        private void SetRating(DataRowView selectedItem, int rate)//save
        {
            selectedItem.Row["Rating"] = rate;
            this.MyContentsDB.UpdateTable();
        }

        /// <summary>
        /// Raises the change notification only when the value actually changes.
        /// </summary>
        public bool IsEmptyPlaceSelected
        {
            get
            {
                return _IsEmptyPlaceSelected;
            }
            set
            {
                if (_IsEmptyPlaceSelected != value)
                {
                    _IsEmptyPlaceSelected = value;
                    this.OnPropertyChanged("IsEmptyPlaceSelected");
                }
            }
        }

        public System.Windows.Input.ICommand RateStarCommand
        {
            get
            {
                if (_RateStarCommand == null)
                {
                    _RateStarCommand = new RelayCommand(RateStarCommand_Execute, RateStarCommand_CanExecute);
                }

                return _RateStarCommand;
            }
        }

        /// <summary>
        /// Enabled whenever something is selected; the rating value comes from the command
        /// parameter.
        /// </summary>
        public bool RateStarCommand_CanExecute(object sender)
        {
            if (SelectedItem == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The parameter must be a string holding a number; "4" rates the selection 4. A null
        /// parameter, a boxed int, or text such as "four" makes TryParse fail, and nothing is
        /// changed.
        /// </summary>
        public void RateStarCommand_Execute(object sender)
        {
            int count = 0;
            bool success = int.TryParse(sender as string, out count);
            if (success)
            {
                SetRating(count);
            }

        }

        public System.Windows.Input.ICommand RegisterLyricsCommand
        {
            get
            {
                if (_RegisterLyricsCommand == null)
                {
                    _RegisterLyricsCommand = new RelayCommand(RegisterLyricsCommand_Execute, RegisterLyricsCommand_CanExecute);
                }
                return _RegisterLyricsCommand;
            }
        }

        /// <summary>
        /// Only the lyrics store is checked here, not lyrics in file tags. A single selected song
        /// qualifies when it has no stored lyrics. A multiple selection qualifies if any song lacks
        /// them; with 3 songs where only one lacks lyrics, the result is true. An empty
        /// SelectedItems with a non-null SelectedItem returns false.
        /// </summary>
        public bool RegisterLyricsCommand_CanExecute(object sender)
        {
            string filePath = "";

            if (this.SelectedItem == null || !this.Plugin.PluginHost.LyricsHelper.IsLyricsServiceAvailable)
            {
                return false;
            }

            if (this.SelectedItems.Count == 1)      // single item selected
            {
                filePath = (this.SelectedItem as DataRowView).Row["FilePath"].ToString();

                if (this.Plugin.PluginHost.LyricsHelper.Lyrics.HasLyrics(filePath))
                    return false;
                return true;
            }
            else if (this.SelectedItems.Count > 1)
            {
                foreach (DataRowView data in SelectedItems)
                {
                    filePath = data["FilePath"].ToString();
                    if (!this.Plugin.PluginHost.LyricsHelper.Lyrics.HasLyrics(filePath))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// After the existence check, the add job runs in the background and this method returns at
        /// once.
        /// </summary>
        public void RegisterLyricsCommand_Execute(object sender)
        {
            if (this.SelectedItems != null)
            {
                if (this.SelectedItems.Count >= 1)
                {
                    bool isExist = CheckFileExist(GetFilePath(this.SelectedItems[0] as DataRowView), true);
                    foreach (DataRowView currentItem in this.SelectedItems)
                    {
                        CheckFileExist(GetFilePath(currentItem));
                    }

                    if (!isExist)
                        return;
                }

                AddLyrics();
            }
        }

        /// <summary>
        /// Sends add requests only for songs the store reports as having no lyrics (hasLyrics
        /// false).
        /// </summary>
        public void AddLyrics()
        {
            _AddLyricsTaskProvider = new TaskProvider();
            _AddLyricThread = StartLyricsThread(_AddLyricsTaskProvider, _AddLyricsResetEvent, _lyricsCommunicator.RequestAddLyricsAsync, false);
        }

        public System.Windows.Input.ICommand SearchLyricsCommand
        {
            get
            {
                if (_SearchLyricsCommand == null)
                {
                    _SearchLyricsCommand = new RelayCommand(SearchLyricsCommand_Execute, SearchLyricsCommand_CanExecute);
                }
                return _SearchLyricsCommand;
            }
        }

        /// <summary>
        /// SelectedItems.Count is read before any null check, so SelectedItems must be non-null
        /// here. The command is enabled for a single selected item and only while the lyrics
        /// service is available.
        /// </summary>
        public bool SearchLyricsCommand_CanExecute(object sender)
        {
            if (this.SelectedItems.Count > 1) return false;

            if (this.SelectedItem == null || !this.Plugin.PluginHost.LyricsHelper.IsLyricsServiceAvailable)
            {
                return false;
            }
            return true;
        }

        public void SearchLyricsCommand_Execute(object sender)
        {
            if (this.SelectedItem != null)
            {
                bool isExist = CheckFileExist(GetFilePath(this.SelectedItem as DataRowView), true);
                if (!isExist)
                    return;

                // The search popup gets the plugin and the selected row, and it does its own
                // lookup.
                LyricsSearchPopup view = new LyricsSearchPopup();
                view.DataContext = new LyricsSearchPopupVM(this.Plugin, this.SelectedItem);

                KiesPopupFrame.Show(Application.Current.MainWindow, view, Kies.Locale.Resources.Res.MNU_SearchLyrics);
            }
        }


        public System.Windows.Input.ICommand ViewLyricsCommand
        {
            get
            {
                if (_ViewLyricsCommand == null)
                {
                    _ViewLyricsCommand = new RelayCommand(ViewLyricsCommand_Execute, ViewLyricsCommand_CanExecute);
                }
                return _ViewLyricsCommand;
            }
        }

        /// <summary>
        /// Enabled for exactly one selected song whose lyrics are either in the store or in the
        /// file's tags. Any exception, such as a failing metadata read, disables the command
        /// instead of failing.
        /// </summary>
        public bool ViewLyricsCommand_CanExecute(
            object sender)
        {
            try
            {
                AudioMetadata metaData = null;

                if (this.SelectedItem == null || this.SelectedItems.Count > 1 || !this.Plugin.PluginHost.LyricsHelper.IsLyricsServiceAvailable)
                {
                    return false;
                }

                string filePath = (this.SelectedItem as DataRowView).Row["FilePath"].ToString();

                if (this.Plugin.PluginHost.LyricsHelper.Lyrics.HasLyrics(filePath))
                    return true;

                this.Plugin.PluginHost.MetadataManager.GetAudioMetadata(filePath, out metaData);
                if (metaData != null && !string.IsNullOrEmpty(metaData.Lyrics))
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        public void ViewLyricsCommand_Execute(object sender)
        {
            AudioMetadata metaData = null;
            if (this.SelectedItem != null)
            {
                // Uses the DataRow directly; GetFilePath is also called with a row here, not a row
                // view.
                DataRow selectedItemRow = (this.SelectedItem as DataRowView).Row;
                bool isExist = CheckFileExist(GetFilePath(selectedItemRow), true);
                if (!isExist)
                    return;

                LyricsView view = new LyricsView();
                LyricsViewVM vm = new LyricsViewVM(this.Plugin, this.MyContentsDB, this.SelectedItem, true);

                string artist = selectedItemRow["Artist"].ToString();
                string album = selectedItemRow["Album"].ToString();
                string title = selectedItemRow["Title"].ToString();
                string filePath = selectedItemRow["FilePath"].ToString();

                
                // The tag metadata is read up front so it can be used as a fallback when the store
                // has no lyrics.
                this.Plugin.PluginHost.MetadataManager.GetAudioMetadata(filePath, out metaData);
                string lyrics = string.Empty;
                if (this.Plugin.PluginHost.LyricsHelper.IsLyricsServiceAvailable)
                {
                    this.Plugin.PluginHost.LyricsHelper.Lyrics.GetFullLyrics(filePath, ref lyrics);
                    vm.Lyrics = this.Plugin.PluginHost.LyricsHelper.Lyrics;
                }
                // Stored lyrics come first. When they are empty, the tag lyrics are used unless
                // they are the empty string. Otherwise a no-lyrics notice is shown and no view
                // opens.
                if (string.IsNullOrEmpty(lyrics))
                {
                    if (lyrics == "" && metaData.Lyrics != "")
                        lyrics = metaData.Lyrics;
                    else
                    {
                        KiesMessageBox.Show(Application.Current.MainWindow, Kies.Locale.Resources.Res.MSG_NOLyrics, Kies.Locale.Resources.Res.MNU_Notice);
                        return;
                    }
                }

                // The window title is "Title - Artist"; a song "Rain" by "Band" shows as "Rain -
                // Band".
                vm.ViewTitle = string.Format("{0} - {1}", title, artist);
                vm.LyricText = lyrics;

                view.DataContext = vm;

                // Maximum, normal and minimum popup sizes, all anchored at 0,0; this struct is the
                // last argument to Show.
                DialogSize size;
                size.MaxRect = new Rect(0, 0, 612, 725);
                size.NormalRect = new Rect(0, 0, 442, 505);
                size.MinRect = new Rect(0, 0, 337, 333);

                KiesPopupFrame.Show(Application.Current.MainWindow, view, Kies.Locale.Resources.Res.MNU_ViewLyrics, true, false, true, false, null, false, false, true, size);
                // The view action is recorded through CRMManager after Show returns.
                Plugin.PluginHost.CRMManager.AddAction(CRM_Category.PC, PCMusicAction.PC_VIEWLYRIC);
            }
        }

        public System.Windows.Input.ICommand DeleteLyricsCommand
        {
            get
            {
                if (_DeleteLyricsCommand == null)
                {
                    _DeleteLyricsCommand = new RelayCommand(DeleteLyricsCommand_Execute, DeleteLyricsCommand_CanExecute);
                }
                return _DeleteLyricsCommand;
            }
        }

        /// <summary>
        /// A single song qualifies if it has lyrics in the store or in its tags. With several
        /// songs, only the store is checked, and one song with stored lyrics is enough. For
        /// example, two songs with lyrics only in their tags leave the command disabled.
        /// </summary>
        public bool DeleteLyricsCommand_CanExecute(object sender)
        {
            AudioMetadata metaData = null;
            string filePath = "";

            if (this.SelectedItem == null || !this.Plugin.PluginHost.LyricsHelper.IsLyricsServiceAvailable)
            {
                return false;
            }


            if (this.SelectedItems.Count == 1)      // single item selected
            {
                filePath = (this.SelectedItem as DataRowView).Row["FilePath"].ToString();

                if (this.Plugin.PluginHost.LyricsHelper.Lyrics.HasLyrics(filePath))
                    return true;

                this.Plugin.PluginHost.MetadataManager.GetAudioMetadata(filePath, out metaData);
                if (metaData != null && !string.IsNullOrEmpty(metaData.Lyrics))
                    return true;
                return false;
            }
            else if (this.SelectedItems.Count > 1)
            {
                foreach (DataRowView data in SelectedItems)
                {
                    filePath = data["FilePath"].ToString();
                    if (this.Plugin.PluginHost.LyricsHelper.Lyrics.HasLyrics(filePath))
                        return true;
                }
            }

            return false;
        }

        public void DeleteLyricsCommand_Execute(object sender)
        {
            if (this.SelectedItems != null)
            {
                if (this.SelectedItems.Count > 0)
                {
                    bool isExist = CheckFileExist(GetFilePath(this.SelectedItems[0] as DataRowView), true);
                    foreach (DataRowView currentItem in this.SelectedItems)
                    {
                        CheckFileExist(GetFilePath(currentItem));
                    }

                    if (!isExist)
                        return;
                }

                // Only Cancel stops the delete; any other result goes on to RemoveLyrics. Both
                // paths record the action, with false on cancel and true on delete.
                MessageBoxResult result = KiesMessageBox.Show(Kies.Locale.Resources.Res.MSG_SelectLyricsDelete, Kies.Locale.Resources.Res.MNU_Delete, MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.Cancel)
                {
                    Plugin.PluginHost.CRMManager.AddAction(CRM_Category.PC, PCMusicAction.PC_DELLYRIC, false);

                    return;
                }
                else
                {
                    RemoveLyrics();
                    Plugin.PluginHost.CRMManager.AddAction(CRM_Category.PC, PCMusicAction.PC_DELLYRIC, true);
                }
            }
        }

        /// <summary>
        /// Lyrics held only in a file's tags (which enable the command too) are cleared there; the
        /// lyrics store's are removed on the worker.
        /// </summary>
        public void RemoveLyrics()
        {
            AudioMetadata metaData;
            foreach (DataRowView row in SelectedItems)
            {
                string filePath = GetFilePath(row);
                // The store check comes first, so songs with stored lyrics never get their tags
                // cleared here. GetAudioMetadata must return true before metaData is read.
                if (!Plugin.PluginHost.LyricsHelper.Lyrics.HasLyrics(filePath) && Plugin.PluginHost.MetadataManager.GetAudioMetadata(filePath, out metaData) && !string.IsNullOrEmpty(metaData.Lyrics))
                {
                    // Clearing the tag lyrics writes the metadata back to the file and sets the
                    // row's Lyrics flag to false, so the list shows the change without a worker.
                    metaData.Lyrics = null;
                    Plugin.PluginHost.MetadataManager.SetMetadata(filePath, metaData, true, false);
                    MyContentsDB.SetDataRowValue(filePath, "Lyrics", false);
                }
            }
            // Runs after the tag clearing and handles only songs whose lyrics are in the store
            // (hasLyrics true).
            _RemoveLyricTaskProvider = new TaskProvider();
            _RemoveLyricsThread = StartLyricsThread(_RemoveLyricTaskProvider, _RemoveLyricsResetEvent, _lyricsCommunicator.RequestRemoveLyricsAsync, true);
        }

        /// <summary>
        /// Sends one request per selected song whose HasLyrics equals hasLyrics, one at a time on a
        /// worker thread; each waits for its Completed event to set resetEvent. The list is
        /// refreshed once at the end.
        /// </summary>
        private Thread StartLyricsThread(ITaskProvider task, AutoResetEvent resetEvent, Action<LyricsParameter> request, bool hasLyrics)
        {
            // The request list is built on the calling thread from the current selection, so later
            // selection changes do not affect the worker.
            List<LyricsParameter> requests = new List<LyricsParameter>();
            foreach (DataRowView row in SelectedItems)
            {
                if (Plugin.PluginHost.LyricsHelper.Lyrics.HasLyrics(GetFilePath(row)) == hasLyrics)
                {
                    // PlayLength is the duration in whole seconds, truncated by the int cast:
                    // 3:45.9 gives 225.
                    requests.Add(new LyricsParameter { FilePath = GetFilePath(row), Title = row["Title"].ToString(), Artist = row["Artist"].ToString(), PlayLength = (int)row.Row.Field<TimeSpan>("Duration").TotalSeconds, Bitrate = row.Row.Field<int>("Bitrate") });
                }
            }

            // isAborted is captured by both lambdas. The Aborted handler sets it, and the worker
            // checks it only before each request, so a request already sent still runs its wait.
            bool isAborted = false;
            task.IsShowAbortButton = true;
            task.Title = Res.MNU_Lyrics;
            task.Aborted += (t) => { isAborted = true; };
            Plugin.PluginHost.ProgressManager.RegisterTask(task);
            // Both jobs share these counters, so starting a job resets them to its own totals.
            _totalCount = requests.Count;
            _currentIndex = 0;
            // Set before the thread starts, so refresh requests are dropped from this point on.
            IsThreadAlive = true;

            Thread thread = new Thread(() =>
            {
                foreach (LyricsParameter parameter in requests)
                {
                    if (isAborted)
                        break;
                    request(parameter);
                    // Each request waits up to 30 seconds for its Completed event. On a timeout
                    // the loop moves on to the next song without stopping.
                    resetEvent.WaitOne(30000);
                    // Progress is an integer percentage: after the 3rd of 8 songs, 3 * 100 / 8 =
                    // 37. With no requests the loop never runs, so there is no division by zero.
                    task.Current = ++_currentIndex * 100 / _totalCount;
                }
                // The order matters: IsThreadAlive must be false before IsNeedListViewRefresh is
                // set, or the overridden setter would drop this final refresh.
                Plugin.PluginHost.ProgressManager.DeRegisterTask(task);
                IsThreadAlive = false;
                IsNeedListViewRefresh = true;
            });
            // A background thread does not keep the process alive if the app closes mid-job.
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Switches straight to Thumbnail mode through the MusicListView property.
        /// </summary>
        public override void ShowThumbnailViewCommand_Execute(object sender)
        {
            MusicListView = MusicListView.Thumbnail;
        }

        /// <summary>
        /// Switches straight to List mode.
        /// </summary>
        public override void ShowListViewCommand_Execute(object sender)
        {
            MusicListView = MusicListView.List;
        }

        #region KindofViewCommand

        /// <summary>
        /// Always enabled; the group type comes from the parameter string.
        /// </summary>
        public ICommand KindofViewCommand
        {
            get
            {
                if (_KindofViewCommand == null)
                {
                    _KindofViewCommand = new RelayCommand(KindofViewCommand_Execute,
                        (canexecute) =>
                        {
                            return true;
                        }
                    );
                }


                return _KindofViewCommand;
            }
        }

        /// <summary>
        /// Maps the parameter string to a group type. Any unknown non-null string falls back to
        /// Album, and a null or non-string parameter leaves the type unchanged.
        /// </summary>
        public void KindofViewCommand_Execute(object sender)
        {
            string type = sender as string;
            if (type != null)
            {
                if (type.Equals("Album"))
                {
                    this.MusicGroupType = MusicGroupType.Album;
                }
                else if (type.Equals("Artist"))
                {
                    this.MusicGroupType = MusicGroupType.Artist;
                }
                else if (type.Equals("Genre"))
                {
                    this.MusicGroupType = MusicGroupType.Genre;
                }
                else
                {
                    this.MusicGroupType = MusicGroupType.Album;
                }
            }
        }


        /// <summary>
        /// The choice is saved before SortType changes: false stands for ascending and true for
        /// descending, the same mapping GetSortType reads.
        /// </summary>
        public override void ThumbnailIncreaseSort_Executed()
        {
            Settings.Default.MusicThumbnailSortKind = false;
            Settings.Default.Save();
            this.SortType = ListSortDirection.Ascending;
        }

        /// <summary>
        /// Saves true (descending) and applies it.
        /// </summary>
        public override void ThumbnailDecreaseSort_Executed()
        {
            Settings.Default.MusicThumbnailSortKind = true;
            Settings.Default.Save();
            this.SortType = ListSortDirection.Descending;
        }

        /// <summary>
        /// Restores the saved order only in Thumbnail view; in other views SortType keeps its
        /// current value.
        /// </summary>
        private void GetSortType()
        {
            if (MusicListView == MusicListView.Thumbnail)
            {
                if (!Settings.Default.MusicThumbnailSortKind)
                {
                    this.SortType = ListSortDirection.Ascending;
                }
                else
                {
                    this.SortType = ListSortDirection.Descending;
                }
            }
        }

        #endregion

        /// <summary>
        /// Like the two menu flags below, this raises the change notification only when the value
        /// changes.
        /// </summary>
        public bool IsShowRatingContextMenu
        {
            get
            {
                return _IsShowRatingContextMenu;
            }
            set
            {
                if (_IsShowRatingContextMenu != value)
                {
                    _IsShowRatingContextMenu = value;
                    this.OnPropertyChanged("IsShowRatingContextMenu");
                }
            }
        }

        public bool IsShowLyricsContextMenu
        {
            get
            {
                return _IsShowLyricsContextMenu;
            }
            set
            {
                if (_IsShowLyricsContextMenu != value)
                {
                    _IsShowLyricsContextMenu = value;
                    this.OnPropertyChanged("IsShowLyricsContextMenu");
                }
            }
        }

        public bool IsShowLyricsHeaderMenu
        {
            get
            {
                return _IsShowLyricsHeaderMenu;
            }
            set
            {
                if (_IsShowLyricsHeaderMenu != value)
                {
                    _IsShowLyricsHeaderMenu = value;
                    this.OnPropertyChanged("IsShowLyricsHeaderMenu");
                }
            }


        }

        /// <summary>
        /// Raises the change notification on every set, unlike the menu flags above.
        /// </summary>
        public Visibility SliderVisibility
        {
            get
            {
                return _SliderVisibility;
            }
            set
            {
                _SliderVisibility = value;
                this.OnPropertyChanged("SliderVisibility");
            }
        }

        /// <summary>
        /// Notifies only on an actual change.
        /// </summary>
        public Visibility AnalyzeMoodMenuVisibility
        {
            get
            {
                return _AnalyzeMoodMenuVisibility;
            }
            set
            {
                if (_AnalyzeMoodMenuVisibility != value)
                {
                    _AnalyzeMoodMenuVisibility = value;
                    this.OnPropertyChanged("AnalyzeMoodMenuVisibility");
                }
            }
        }

        private bool IsLoaded { get; set; }
        #endregion
    }
}
