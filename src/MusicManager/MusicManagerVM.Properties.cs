/*
 * Holds the music manager view model's view-mode state, and reacts to each change by showing or
 * hiding panes, rebuilding the thumbnail grouping and saving the choice to application settings.
 * MusicListView, MusicGroupType and SearchText are the three switches; their setters call one
 * another, SetProfitMusicGroupTable and CheckMusicContextEnable, so the panes, the groups and the
 * context-menu flags stay in step. When the view first loads, it restores the saved view mode
 * before the saved group type, so the group-type setter sees the restored mode. The commands below
 * handle file adds, thumbnail selection, rating clicks, and the genre and equalizer drop-down
 * menus built on each row's toggle button.
 */
using System;
using System.Windows.Input;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Kies.Interface;
using Kies.Interface.Database;
using Kies.Interface.Framework;
using Kies.Interface.MainUI;
using Kies.Plugin.ContentsManagerLib;
using Kies.Interface.Util;
using Kies.UI.Controls;
using Microsoft.Win32;
using Kies.UI.Dialogs;
using Kies.Interface.Multimedia;
using Kies.Interface.Multimedia.Metadata;
using Kies.MVVM;
using Kies.Plugin.MusicManager.ViewModel;
using Kies.Plugin.MusicManager.Views;
using GongSolutions.Wpf.DragDrop;

namespace Kies.Plugin.MusicManager
{
    public partial class MusicManagerVM : ContentsManagerBaseVM, IRichInfoArea
    {
        #region Public fields & properties


        #region List View Properties

        /// <summary>
        /// Switches between List, Thumbnail and Detail modes. Assigning the current mode again does
        /// nothing. Otherwise the setter collapses all six mode-dependent panes, reopens the ones
        /// the new mode uses, refreshes the context-menu flags, and raises change notifications for
        /// both the mode and the group type. It then stores the mode in settings as an int; a
        /// failed save is only traced and does not stop the switch.
        /// </summary>
        public MusicListView MusicListView
        {
            get { return _MusicListView; }
            set
            {
                if (_MusicListView == value)
                    return;
                _MusicListView = value;

                // Collapsing every pane first means no pane from the previous mode stays visible,
                // whatever mode was active before.
                ListViewVisibility = Visibility.Collapsed;
                ThumbnailViewVisibility = Visibility.Collapsed;
                SearchNoResultViewVisibility = Visibility.Collapsed;
                SearchResultViewVisibility = Visibility.Collapsed;
                DetailViewVisibility = Visibility.Collapsed;
                GroupTabVisibility = Visibility.Collapsed;

                switch (_MusicListView)
                {
                    // List mode reruns the search filter and clears the all-selected and thumbnail
                    // flags. It then moves SelectedIndex to the row of the selected track, because
                    // the list's filter or order may have changed while another mode was shown.
                    case MusicListView.List:
                        ListViewVisibility = Visibility.Visible;
                        OnSearchTextChanged();
                        IsAllSelected = false;
                        IsThumbnailViewSelected = false;
                        SliderVisibility = Visibility.Visible;
                        AnalyzeMoodMenuVisibility = Visibility.Visible;
                        RefreshSelectedItemInItemsTable();
                        Plugin.PluginHost.CRMManager.AddAction(CRM_Category.Menu_Action, PCMusicAction.ListView, true);
                        break;
                    // ShowDuplicated is cleared before the search refresh, so the thumbnail data
                    // is built without it.
                    case MusicListView.Thumbnail:
                        ShowDuplicated = false;
                        OnSearchTextChanged();
                        ThumbnailViewVisibility = Visibility.Visible;
                        GroupTabVisibility = Visibility.Visible;
                        IsThumbnailViewSelected = true;
                        AnalyzeMoodMenuVisibility = Visibility.Collapsed;

                        // Called only after ThumbnailViewVisibility and IsThumbnailViewSelected
                        // are set, so the rebuild runs with thumbnail mode already in effect.
                        SetProfitMusicGroupTable();

                        GetSortType();
                        SliderVisibility = Visibility.Visible;
                        Plugin.PluginHost.CRMManager.AddAction(CRM_Category.Menu_Action, PCMusicAction.ThumbnailView, true);
                        break;
                    // Detail mode shows the list pane and the detail pane together with the group
                    // tab, and hides the size slider. It syncs the selection from the thumbnail
                    // groups rather than reselecting a track row.
                    case MusicListView.Detail:
                        ListViewVisibility = Visibility.Visible;
                        DetailViewVisibility = Visibility.Visible;
                        GroupTabVisibility = Visibility.Visible;
                        IsThumbnailViewSelected = false;
                        OnThumbnailViewItemsSelectionChanged();
                        SliderVisibility = Visibility.Collapsed;
                        Plugin.PluginHost.CRMManager.AddAction(CRM_Category.Menu_Action, PCMusicAction.DetailView, true);
                        break;
                }

                CheckMusicContextEnable();
                OnPropertyChanged("MusicListView");
                OnPropertyChanged("MusicGroupType");

                // MusicManagerViewLoadedCommand_Execute reads this integer back on first load.
                Properties.Settings.Default.MusicListViewType = (int)_MusicListView;
                try
                {
                    Properties.Settings.Default.Save();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// The setter raises a notification on every assignment, even when the value is unchanged.
        /// AddMediaItemsWorkerThreadCompleted sets it to true after each add finishes.
        /// </summary>
        public override bool Sortupdate
        {
            get { return _Sortupdate; }
            set
            {
                _Sortupdate = value;
                OnPropertyChanged("Sortupdate");
            }
        }

        /// <summary>
        /// Finds where the selected track now sits in ItemsTable.DefaultView, which is the filtered
        /// and sorted order, and assigns that position to SelectedIndex. It uses SelectedItem, or
        /// SelectedItems[0] when SelectedItem is not a DataRowView. Example: if the selected
        /// FilePath is on the third visible row, index stops at 2 and SelectedIndex becomes 2. If
        /// no visible row matches, SelectedIndex is left unchanged.
        /// </summary>
        private void RefreshSelectedItemInItemsTable()
        {
            if (SelectedItems.Count <= 0)
                return;

            int index = 0;
            DataRowView selectedItem = SelectedItem as DataRowView;
            if (selectedItem == null)
                selectedItem = SelectedItems[0] as DataRowView;
            string selectedPath = selectedItem.Row.Field<string>("FilePath");

            // Rows are matched by exact FilePath string equality, and the first match wins.
            foreach (DataRowView drv in ItemsTable.DefaultView)
            {
                if (drv["FilePath"].ToString() == selectedPath)
                {
                    SelectedIndex = index;
                    break;
                }
                index++;
            }
        }
        #endregion

        /// <summary>
        /// True only when the host region, upper-cased, equals "KO". For example, both "ko" and
        /// "Ko" give true.
        /// </summary>
        public bool IsLyrics
        {
            get
            {
                if (Plugin.PluginHost.EnvironVar.Region.ToUpper().Equals("KO"))
                    return true;
                else
                    return false;
            }
        }
        #region Player, Playlist
        /// <summary>
        ///Player Control
        /// </summary>
        public IPlayerControl Player
        {
            // The player is taken from the plugin on first access, and only if the plugin
            // implements IPlayerControlFramework. The playlist provider is attached only in the
            // call that finds _player null, so later calls return the cached player without
            // rewiring it.
            get
            {
                if (_player == null)
                {
                    if (Plugin != null && Plugin is IPlayerControlFramework)
                        _player = (Plugin as IPlayerControlFramework).Player;

                    if (PlayListProvider != null)
                        _player.PlayListProvider = PlayListProvider;
                }
                return _player;
            }
        }

        /// <summary>
        /// Built once over ItemsTable.DefaultView, so playback follows the same filtered and sorted
        /// rows the list shows.
        /// </summary>
        private MusicPlaylistProvider PlayListProvider
        {
            get
            {
                if (_playListProvider == null)
                    _playListProvider = new MusicPlaylistProvider(ItemsTable.DefaultView);

                return _playListProvider;
            }
        }
        #endregion

        /// <summary>
        /// Music List View
        /// </summary>
        public Visibility MusicListViewVisibility
        {
            // The getter ignores the backing field and derives visibility from the contents
            // database row count: with zero rows it returns Collapsed.
            // AddMediaItemsWorkerThreadCompleted raises this property's notification so bindings
            // read it again after an add.
            get { return MyContentsDB.ContentsDataTable.Rows.Count > 0 ? Visibility.Visible : Visibility.Collapsed; }
            set
            {
                if (_MusicListViewVisibility != value)
                {
                    _MusicListViewVisibility = value;
                    OnPropertyChanged("MusicListViewVisibility");
                }
            }
        }

        /// <summary>
        /// This and the other Visibility properties below raise a notification only when the value
        /// actually changes. The blanket collapses in the MusicListView setter therefore notify
        /// only the panes that were visible.
        /// </summary>
        public Visibility ListViewVisibility
        {
            get { return _ListViewVisibility; }
            set
            {
                if (_ListViewVisibility != value)
                {
                    _ListViewVisibility = value;
                    OnPropertyChanged("ListViewVisibility");
                }
            }
        }

        public Visibility ThumbnailViewVisibility
        {
            get { return _ThumbnailViewVisibility; }
            set
            {
                if (_ThumbnailViewVisibility != value)
                {
                    _ThumbnailViewVisibility = value;
                    OnPropertyChanged("ThumbnailViewVisibility");
                }
            }
        }

        public Visibility GroupTabVisibility
        {
            get { return _GroupTabVisibility; }
            set
            {
                if (_GroupTabVisibility != value)
                {
                    _GroupTabVisibility = value;
                    OnPropertyChanged("GroupTabVisibility");
                }
            }
        }

        public Visibility DetailViewVisibility
        {
            get { return _DetailViewVisibility; }
            set
            {
                if (_DetailViewVisibility != value)
                {
                    _DetailViewVisibility = value;
                    OnPropertyChanged("DetailViewVisibility");
                }
            }
        }

        public Visibility SearchResultViewVisibility
        {
            get { return _SearchResultViewVisibility; }
            set
            {
                if (_SearchResultViewVisibility != value)
                {
                    _SearchResultViewVisibility = value;
                    OnPropertyChanged("SearchResultViewVisibility");
                }
            }
        }

        public Visibility SearchNoResultViewVisibility
        {
            get { return _SearchNoResultViewVisibility; }
            set
            {
                if (_SearchNoResultViewVisibility != value)
                {
                    _SearchNoResultViewVisibility = value;
                    OnPropertyChanged("SearchNoResultViewVisibility");
                }
            }
        }

        /// <summary>
        /// Created once on first access. Its view model receives AddFilesCommand and
        /// AddFolderCommand, so the empty-library view starts imports through the same commands as
        /// this view model.
        /// </summary>
        public MusicDefaultView MusicDefaultView
        {
            get
            {
                if (_MusicDefaultView == null)
                {
                    _MusicDefaultView = new Views.MusicDefaultView();
                    _MusicDefaultView.DataContext = new ViewModel.MusicDefaultViewVM(AddFilesCommand, AddFolderCommand);
                }
                return _MusicDefaultView;
            }
        }


        /// <summary>
        /// A new value marks the search text as changed and starts the background search before
        /// notifying. It then rearranges the panes, but only in Thumbnail mode. Example: typing "a"
        /// in Thumbnail mode hides the thumbnail grid and shows the list with the search-result
        /// pane. Deleting back to "" restores the grid, resets the row filter and rebuilds the
        /// groups. Assigning the same text again skips all of this.
        /// </summary>
        public override string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    _searchTextChanged = true; // Force notify always

                    RunBgwSearch();

                    OnPropertyChanged("SearchText");

                    // A non-empty search in Thumbnail mode shows matches as a list, because the
                    // grouped thumbnail grid is not used for search results.
                    if (_searchText.Length > 0)
                    {
                        if (MusicListView == MusicListView.Thumbnail)
                        {
                            IsThumbnailViewSelected = false;
                            SearchResultViewVisibility = Visibility.Visible;
                            SearchNoResultViewVisibility = Visibility.Collapsed;
                            ListViewVisibility = Visibility.Visible;
                            ThumbnailViewVisibility = Visibility.Collapsed;
                            GroupTabVisibility = Visibility.Visible;
                        }
                        else
                        {
                            // Outside Thumbnail mode, only the search-result pane is hidden; the
                            // list pane keeps its current visibility.
                            SearchResultViewVisibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        if (MusicListView == MusicListView.Thumbnail)
                        {
                            IsThumbnailViewSelected = true;
                            SearchResultViewVisibility = Visibility.Collapsed;
                            SearchNoResultViewVisibility = Visibility.Collapsed;
                            ListViewVisibility = Visibility.Collapsed;
                            ThumbnailViewVisibility = Visibility.Visible;
                            GroupTabVisibility = Visibility.Visible;

                            // Refresh
                            ItemsTable.DefaultView.RowFilter = DefaultRowFilter;
                            SetProfitMusicGroupTable();
                        }
                    }
                    // In Detail mode the selection is resynced after every text change, whether
                    // the text was filled or cleared.
                    if (MusicListView == MusicListView.Detail)
                        OnThumbnailViewItemsSelectionChanged();
                }
            }
        }


        #region musicGroupTable
        /// <summary>
        /// Assigning the same table instance again neither stores it nor notifies.
        /// </summary>
        public DataTable MusicGroupTable
        {
            get { return _musicGroupTable; }
            set
            {
                if (_musicGroupTable == value)
                {
                    return;
                }

                _musicGroupTable = value;
                OnPropertyChanged("MusicGroupTable");
            }
        }

        /// <summary>
        /// Besides storing the item, the setter enables the main context menu whenever a group item
        /// is selected and disables it when the selection is cleared to null.
        /// </summary>
        public object MusicGroupSelectedItem
        {
            get
            {
                return _MusicGroupSelectedItem;
            }
            set
            {
                if (_MusicGroupSelectedItem != value)
                {
                    _MusicGroupSelectedItem = value;
                    OnPropertyChanged("MusicGroupSelectedItem");
                    IsShowMainContextMenu = value != null;
                }
            }
        }

        public int MusicGroupSelectedIndex
        {
            get
            {
                return _MusicGroupSelectedIndex;
            }
            set
            {
                _MusicGroupSelectedIndex = value;
                OnPropertyChanged("MusicGroupSelectedIndex");
            }
        }

        /// <summary>
        /// When first read with no list yet, the getter creates a list seeded with the single
        /// selected group item, if there is one. The selection command later replaces it with the
        /// list view's own SelectedItems object; the reference is assigned, so later reads see that
        /// same object.
        /// </summary>
        public IList MusicGroupSelectedItems
        {
            get
            {
                if (_MusicGroupSelectedItems == null)
                {
                    _MusicGroupSelectedItems = new List<Object>();

                    if (MusicGroupSelectedItem != null)
                        _MusicGroupSelectedItems.Add(_MusicGroupSelectedItem);
                }
                return _MusicGroupSelectedItems;
            }
            set
            {
                if (_MusicGroupSelectedItems != value)
                {
                    _MusicGroupSelectedItems = value;
                    OnPropertyChanged("MusicGroupSelectedItems");
                }
            }
        }
        #endregion musicGroupTable

        /// <summary>
        /// Assigning the current type does nothing. Otherwise the type is saved to settings, and a
        /// failed save is only traced. The groups are then rebuilt for the new type.
        /// ThumbnailSliderValue is also notified because each group type keeps its own saved
        /// thumbnail size.
        /// </summary>
        public MusicGroupType MusicGroupType
        {
            get
            {
                return _musicGroupType;
            }
            set
            {
                if (_musicGroupType == value)
                {
                    
                    return;
                }

                _musicGroupType = value;

                Properties.Settings.Default.MusicThumbnailType = (int)_musicGroupType;
                try
                {
                    Properties.Settings.Default.Save();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message + e.StackTrace);
                }

                // Switching from Detail to Thumbnail rebuilds the groups inside the MusicListView
                // setter. The else branch does the rebuild directly, so either path rebuilds once.
                if (MusicListView == MusicListView.Detail)
                {
                    MusicListView = MusicListView.Thumbnail;
                }
                else
                {
                    SetProfitMusicGroupTable();
                }

                CheckMusicContextEnable();
                OnPropertyChanged("MusicGroupType");
                OnPropertyChanged("ThumbnailSliderValue");
            }
        }

        #region Rich Info View Properties
        /// <summary>
        /// Created on first access with the plugin, then reused for every refresh.
        /// </summary>
        public RichInfoViewVM RichInfoViewVM
        {
            get
            {
                if (_RichInfoViewVM == null)
                {
                    _RichInfoViewVM = new RichInfoViewVM(Plugin);
                }
                return _RichInfoViewVM;
            }
        }
        /// <summary>
        /// Opening the pane sets the contents area's minimum width to 220 and the pane to its
        /// default width, passes that width to the host callback, and requests info for the
        /// selection. Closing it sets the minimum width to 560 and the pane width to 0. The setter
        /// notifies on every assignment.
        /// </summary>
        public bool IsRichInfoViewOpened
        {
            get { return _IsRichInfoViewOpened; }
            set
            {
                _IsRichInfoViewOpened = value;

                if (_IsRichInfoViewOpened)
                {
                    ContentsAreaMinWidth = 220;
                    RichInfoViewWidth = _RichInfoViewWidthDefaultValue;

                    // The host's width callback, if one is set, receives the new panel width before
                    // the info is requested.
                    if (_richInfoAreaWidthChanged != null) _richInfoAreaWidthChanged(RichInfoViewWidth);
                    RequestRichInfo();
                }
                else
                {
                    ContentsAreaMinWidth = 560;
                    RichInfoViewWidth = 0;
                }
                OnPropertyChanged("IsRichInfoViewOpened");
            }
        }

        /// <summary>
        /// Refreshes the rich info pane for the selection while the pane is open; in the artist
        /// thumbnail view it describes the artist.
        /// </summary>
        public void RequestRichInfo()
        {
            if (IsRichInfoViewOpened)
            {
                // The second argument is true only in Thumbnail mode grouped by artist. In every
                // other combination the pane describes the selected row.
                RichInfoViewVM.RefreshData(SelectedItem as DataRowView, MusicListView == MusicListView.Thumbnail && MusicGroupType == MusicGroupType.Artist);
            }
        }

        #endregion


        /// <summary>
        /// True when no playlist is selected, or when the selected playlist is an AutoPlaylist. Any
        /// other playlist type gives false.
        /// </summary>
        public bool IsThumbnailModeAvailable
        {
            get
            {
                return SelectedPlaylist == null
                    || (SelectedPlaylist != null && SelectedPlaylist.PlaylistType == EPlaylistType.AutoPlaylist);
            }

        }

        public double ContentsAreaMinWidth
        {
            get { return _ContentsAreaMinWidth; }
            set
            {
                _ContentsAreaMinWidth = value;
                OnPropertyChanged("ContentsAreaMinWidth");
            }
        }
        public double RichInfoViewWidth
        {
            get { return _RichInfoViewWidth; }
            set
            {
                _RichInfoViewWidth = value;
                OnPropertyChanged("RichInfoViewWidth");
            }
        }
        /// <summary>
        /// Each group type keeps its own thumbnail size: Artist and Genre have their own settings,
        /// and every other type uses the album size. The getter reloads the backing field from
        /// settings on every read, so after a group-type change the slider shows that type's saved
        /// size.
        /// </summary>
        public double ThumbnailSliderValue
        {
            get
            {
                if (MusicGroupType == MusicGroupType.Artist)
                    _ThumbnailSliderValue = Properties.Settings.Default.MusicAristThumbnailSize; 
                else if (MusicGroupType == MusicGroupType.Genre)
                    _ThumbnailSliderValue = Properties.Settings.Default.MusicGanreThumbnailSize;
                else 
                    _ThumbnailSliderValue = Properties.Settings.Default.MusicAlbumThumbnailSize;
                return _ThumbnailSliderValue;
            }

            // A new value is written to the setting that matches the current group type and saved
            // at once. An equal value skips both the notification and the save.
            set
            {
                if (_ThumbnailSliderValue != value)
                {
                    _ThumbnailSliderValue = value;
                    OnPropertyChanged("ThumbnailSliderValue");
                    if (MusicGroupType == MusicGroupType.Artist)
                        Properties.Settings.Default.MusicAristThumbnailSize = _ThumbnailSliderValue;
                    else if (MusicGroupType == MusicGroupType.Genre)
                        Properties.Settings.Default.MusicGanreThumbnailSize = _ThumbnailSliderValue;
                    else
                        Properties.Settings.Default.MusicAlbumThumbnailSize = _ThumbnailSliderValue;
                    Properties.Settings.Default.Save();
                }
            }
        }


        /// <summary>
        /// A plain flag with no change notification; only code that reads it directly sees updates.
        /// </summary>
        public bool IsGroupTableChanging
        {
            get { return _isGroupTableChanging; }
            set { _isGroupTableChanging = value; }
        }
        #endregion
        #region Methods

        #region ContextMenu
        /// <summary>
        /// Runs the base handling and refreshes the context-menu flags before the menu shows. It
        /// then sets the demo-mode item's visibility from the host's demo flag, and collapses items
        /// marked for single selection when more than one row is selected.
        /// </summary>
        public override void ContextMenuOpeningCommand_Execute(object sender)
        {
            base.ContextMenuOpeningCommand_Execute(sender);
            CheckMusicContextEnable();
            if (!Plugin.PluginHost.EnvironVar.IsDemoMode)
                IsDemoMode = Visibility.Collapsed;
            else
                IsDemoMode = Visibility.Visible;

            if (SelectedItems.Count > 1)
                MultiSelectedVisible = Visibility.Collapsed;
            else
                MultiSelectedVisible = Visibility.Visible;
        }

        public Visibility IsDemoMode
        {
            get { return _IsDemoMode; }
            set
            {
                if (_IsDemoMode != value)
                {
                    _IsDemoMode = value;
                    OnPropertyChanged("IsDemoMode");
                }
            }
        }

        public Visibility MultiSelectedVisible
        {
            get { return _MultiSelectedVisible; }
            set
            {
                if (_MultiSelectedVisible != value)
                {
                    _MultiSelectedVisible = value;
                    OnPropertyChanged("MultiSelectedVisible");
                }
            }
        }

        /// <summary>
        /// Recomputes which context-menu entries apply from the current mode and selection. Rating
        /// and its separator show only in List mode. Lyrics entries need the lyrics service to be
        /// available. The context entry also needs a single selected row whose file is MP3, M4A or
        /// WMA. Example: one selected MP3 in List mode enables it, while two selected rows or one
        /// row in another format leave it off.
        /// </summary>
        public void CheckMusicContextEnable()
        {
            IsShowSeparator = IsShowRatingContextMenu = (MusicListView == MusicListView.List);

            if (Plugin.PluginHost.LyricsHelper.IsLyricsServiceAvailable)
            {
                if (MusicListView == MusicListView.Thumbnail)
                {
                    IsShowLyricsContextMenu = false;
                    IsShowLyricsHeaderMenu = false;
                }
                else
                {
                    IsShowLyricsHeaderMenu = true;

                    // FILE_UKNOWN is only the starting value; it is replaced when a usable row is
                    // found.
                    Kies.Interface.Multimedia.EMediaType mediaType = Kies.Interface.Multimedia.EMediaType.FILE_UKNOWN;

                    IsShowLyricsContextMenu = false;

                    if (SelectedItems != null)
                    {
                        if (SelectedItems.Count > 1)
                        {
                            IsShowLyricsContextMenu = false;
                        }
                        else
                        {
                            // This loop runs at most once, because more than one selected row was
                            // handled in the branch above.
                            foreach (DataRowView drv in SelectedItems)
                            {
                                // Detached and deleted rows are skipped, so their FilePath field
                                // is never read.
                                if (drv != null && drv.Row.RowState != DataRowState.Detached && drv.Row.RowState != DataRowState.Deleted)
                                {
                                    mediaType = Plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(drv.Row.Field<string>("FilePath"));
                                    if (mediaType == Kies.Interface.Multimedia.EMediaType.FILE_MP3 || mediaType == Kies.Interface.Multimedia.EMediaType.FILE_M4A || mediaType == Kies.Interface.Multimedia.EMediaType.FILE_WMA)
                                    {
                                        IsShowLyricsContextMenu = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                IsShowLyricsContextMenu = false;
                IsShowLyricsHeaderMenu = false;
            }

            // In Thumbnail mode, IsEmptyPlaceSelected follows the group selection instead of the
            // track selection, and the lyrics context entry is forced off again.
            if (MusicListView == MusicListView.Thumbnail)
            {
                // IsEmptyPlaceSelected becomes false only when the group list exists and is empty.
                // A null list counts the same as a non-empty one.
                if (MusicGroupSelectedItems != null && MusicGroupSelectedItems.Count < 1)
                {
                    IsEmptyPlaceSelected = false;
                }
                else
                {
                    IsEmptyPlaceSelected = true;
                }

                IsShowLyricsContextMenu = false;
            }
            else
            {
                // The track selection follows the same rule: false only for an existing empty
                // selection.
                if (SelectedItems != null && SelectedItems.Count < 1)
                {
                    IsEmptyPlaceSelected = false;
                }
                else
                {
                    IsEmptyPlaceSelected = true;
                }
            }

        }
        #endregion

        #region MusicManagerViewLoadedCommand

        /// <summary>
        /// Created on first access and always executable; the IsLoaded guard in the handler limits
        /// its work to once.
        /// </summary>
        public ICommand MusicManagerViewLoadedCommand
        {
            get
            {
                if (_MusicManagerViewLoadedCommand == null)
                    _MusicManagerViewLoadedCommand = new RelayCommand((execute) => MusicManagerViewLoadedCommand_Execute(),
                        canexecute => true);
                return _MusicManagerViewLoadedCommand;
            }
        }

        /// <summary>
        /// Restores the saved view mode and group type the first time the view loads. IsLoaded is
        /// set first, so later loads of the same instance do nothing.
        /// </summary>
        public void MusicManagerViewLoadedCommand_Execute()
        {
            if (IsLoaded == false)
            {
                IsLoaded = true;

                MusicListView tempMusicListView = (MusicListView)Properties.Settings.Default.MusicListViewType;
                // A saved Detail mode is restored as Thumbnail, so the view never opens directly
                // in Detail mode.
                if (tempMusicListView == MusicListView.Detail)
                {
                    // When Thumbnail View is first shown, do not set to Detail view
                    tempMusicListView = MusicListView.Thumbnail;
                }

                MusicListView = tempMusicListView;

                // This runs after the mode is restored, so the group-type setter does not find
                // Detail and switch modes. It rebuilds the groups itself only if the saved type
                // differs from the current one.
                MusicGroupType = (MusicGroupType)Properties.Settings.Default.MusicThumbnailType;

                // Thumbnail mode also gets an immediate selection sync, so dependent state matches
                // the group selection from the start.
                if (MusicListView == MusicListView.Thumbnail)
                {
                    OnThumbnailViewItemsSelectionChanged();
                }
            }
        }
        #endregion



        /// <summary>
        /// Before opening the file picker, checks that audio initialization is available. If it is
        /// not, shows an error message on the UI thread and stops. Otherwise it opens a
        /// multi-select picker filtered to audio types and remembers the picked file's directory.
        /// It then clears the completion flag and starts adding all picked files.
        /// </summary>
        public override void AddFilesCommand_Executed()
        {
            if (Plugin.PluginHost.MetadataManager.IsBassInitAvailable() == false)
            {
                // Dispatcher.Invoke blocks until the message box code has run, so the early return
                // happens afterwards.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        String singlemessage = string.Format(Kies.Locale.Resources.Res.MSG_Err_AudioConfig1 + "\n" + Kies.Locale.Resources.Res.MSG_Err_AudioConfig2);
                        KiesMessageBox.Show(Application.Current.MainWindow, singlemessage, Kies.Locale.Resources.Res.MSG_NoSoundDeviceCaption);
                    }
                    )
                );
                return;
            }

            // 파일 추가
            IOpenFileDialog openFileDialog = Plugin.PluginHost.CommonDialog.OpenFileDlg;
            openFileDialog.IsMultiSelect = true;
            openFileDialog.SetFilter(
                EMediaType.FILE_AUDIO,
                EMediaType.FILE_AUDIO_SUPPORTED
            );

            // The picker starts in the last folder used. With no saved folder it starts in the
            // host's default audio folder, which is created first if it does not exist.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.MusicLastFileOpenDirectory))
                openFileDialog.InitialDirectory = Properties.Settings.Default.MusicLastFileOpenDirectory;
            else
            {
                string defaultMediaFolder = Plugin.PluginHost.EnvironVar.DefaultAudioFolder;
                if (!Directory.Exists(defaultMediaFolder))
                {
                    Directory.CreateDirectory(defaultMediaFolder);
                }

                openFileDialog.InitialDirectory = defaultMediaFolder;
            }

            // If the picker is cancelled, no setting changes and nothing is added.
            if (!openFileDialog.ShowDialog())
                return;

            // The saved folder comes from FileName, while the add below uses every name in
            // FileNames. A failed settings save is only traced and does not block the add.
            FileInfo fi = new FileInfo(openFileDialog.FileName);
            Properties.Settings.Default.MusicLastFileOpenDirectory = fi.DirectoryName;
            try
            {
                Properties.Settings.Default.Save();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message + e.StackTrace);
            }

            // Cleared here and set again at the end of AddMediaItemsWorkerThreadCompleted, so it
            // reads false while an add is running.
            _isAddComplete = false;
            AddMediaItems(openFileDialog.FileNames, true, null);
        }
        #region AddMediaItem

        /// <summary>
        /// After an add, rebuilds the groups and re-notifies MusicListViewVisibility, because the
        /// row count may have changed. It then runs the base completion and reports the test
        /// result, and only after that resets the duplicate flag, requests a sort update and marks
        /// the add complete.
        /// </summary>
        public override void AddMediaItemsWorkerThreadCompleted(ActionResponse response)
        {


            SetProfitMusicGroupTable();
            OnPropertyChanged("MusicListViewVisibility");

            base.AddMediaItemsWorkerThreadCompleted(response);
            EndBatTest(response);
            // Left on the UI thread, after the add's own test result is reported.
            ShowDuplicated = false;
            Sortupdate = true;
            _isAddComplete = true;
        }

        /// <summary>
        /// Delegates to the base redirect. On success, and only while the thumbnail view is
        /// selected, it rebuilds the groups so they reflect the redirected file.
        /// </summary>
        public override bool RedirectFile(string filePath, bool showPopup, out string redirected)
        {
            bool result = base.RedirectFile(filePath, showPopup, out redirected);
            if (result == true)
            {
                if (IsThumbnailViewSelected == true)
                    SetProfitMusicGroupTable();
            }
            return result;
        }
        #endregion

        #region ThumbnailViewItemSelectionChangedCommand
        /// <summary>
        /// Created on first access and always executable.
        /// </summary>
        public ICommand ThumbnailViewItemSelectionChangedCommand
        {
            get
            {
                if (_ThumbnailViewItemSelectionChangedCommand == null)
                    _ThumbnailViewItemSelectionChangedCommand = new RelayCommand(ThumbnailViewItemSelectionChangedCommand_Execute,
                        param => true);
                return _ThumbnailViewItemSelectionChangedCommand;
            }
        }

        /// <summary>
        /// The lock serializes selection updates on this instance. With SelectionChangedEventArgs
        /// from a MultiDragListView, IsAllSelected turns on when every item is selected and off
        /// otherwise. The control's SelectedItems list then becomes MusicGroupSelectedItems.
        /// Example: 5 of 5 items selected gives true, and deselecting one gives false. Any other
        /// argument is treated as an IList selection (the keyboard path). A sync runs in that path
        /// even when the argument is not a list.
        /// </summary>
        public void ThumbnailViewItemSelectionChangedCommand_Execute(object sender)
        {
            lock (this)
            {
                SelectionChangedEventArgs selectionChangedEventArgs = sender as SelectionChangedEventArgs;


                if (selectionChangedEventArgs != null)
                {
                    MultiDragListView listView = selectionChangedEventArgs.OriginalSource as MultiDragListView;

                    if (listView != null && listView.SelectedItems != null)
                    {
                        if (listView.Items.Count == listView.SelectedItems.Count)
                        {
                            IsAllSelected = true;
                        }
                        else
                        {
                            if (IsAllSelected == true)
                                IsAllSelected = false;
                        }
                        IList items = listView.SelectedItems;

                        if (items != null)
                        {
                            MusicGroupSelectedItems = items;
                        }

                        OnThumbnailViewItemsSelectionChanged();
                    }
                }
                else
                {  // Keyboard Shift +Down
                    IList ilist = sender as IList;
                    if (ilist != null)
                    {
                        MusicGroupSelectedItems = ilist;
                    }
                    OnThumbnailViewItemsSelectionChanged();
                }
            }
        }
        #endregion

        #region RatingValueChangeCommand

        public ICommand RatingValueChangeCommand
        {
            get
            {
                if (_RatingValueChangeCommand == null)
                    _RatingValueChangeCommand = new RelayCommand(RatingValueChangeCommand_Execute,
                        param => true);
                return _RatingValueChangeCommand;
            }
        }

        /// <summary>
        /// The parameter must be an int rating. The target row is the DataRowView behind the image
        /// under the mouse, not SelectedItem; SelectedItem being non-null is only a precondition.
        /// The rating is written by FilePath through SetDataRowValue, and exceptions inside the try
        /// are logged, not rethrown.
        /// </summary>
        public void RatingValueChangeCommand_Execute(object sender)
        {
            int ratingValue = (int)sender;


            try
            {

                if (SelectedItem != null)
                {
                    Image ratingImage = Mouse.DirectlyOver as Image;

                    if (ratingImage != null && ratingImage.DataContext != null && ratingImage.DataContext is DataRowView)
                    {

                        DataRowView drv = ratingImage.DataContext as DataRowView;
                        if (drv != null)
                            SetDataRowValue(drv.Row.Field<string>("FilePath"), "Rating", ratingValue);
                    }
                }
            }
            catch (Exception e)
            {
                Kies.Interface.Util.KiesLogger.Log(e.ToString());
            }
        }
        #endregion

        #region GenreToggleButtonClickedCommand
        public ICommand GenreToggleButtonClickedCommand
        {
            get
            {
                if (_genreToggleButtonClickedCommand == null)
                    _genreToggleButtonClickedCommand = new RelayCommand(GenreToggleButtonClickedCommand_Execute,
                        param => true);
                return _genreToggleButtonClickedCommand;
            }
        }


        /// <summary>
        /// Records the clicked row as the target. While the toggle button is checked, it rebuilds
        /// the button's context menu from the host genre list, checks the entry equal to the row's
        /// current genre, and opens the menu below the button. Each entry runs
        /// GenreContextMenuItemSelectedCommand with its genre string. If any part of the host chain
        /// is null, the menu is cleared but not opened.
        /// </summary>
        public void GenreToggleButtonClickedCommand_Execute(object sender)
        {

            RoutedEventArgs routedEventArgs = sender as RoutedEventArgs;

            if (routedEventArgs != null)
            {
                ToggleButton toggleButton = routedEventArgs.OriginalSource as ToggleButton;
                if (toggleButton != null)
                {
                    GenreAndEqualizerTargetItem = toggleButton.DataContext as DataRowView;

                    if (toggleButton.IsChecked == true)
                    {
                        if (toggleButton.ContextMenu != null)
                        {
                            // Context Menu : Genre
                            toggleButton.ContextMenu.Items.Clear();
                            if (Plugin != null && Plugin.PluginHost != null && Plugin.PluginHost.MetadataManager != null && Plugin.PluginHost.MetadataManager.GenreManager != null && Plugin.PluginHost.MetadataManager.GenreManager.GenreList != null)
                            {
                                String currentGenre = GenreAndEqualizerTargetItem["Genre"] as String;
                                foreach (var genreItem in Plugin.PluginHost.MetadataManager.GenreManager.GenreList)
                                {
                                    String genreString = genreItem.ToString();
                                    MenuItem menuItem = new MenuItem();

                                    // The comparison is exact and case-sensitive, so a stored
                                    // genre differing only in case leaves every entry unchecked.
                                    if (genreString.Equals(currentGenre))
                                    {
                                        menuItem.IsChecked = true;
                                    }

                                    menuItem.Header = genreString;
                                    menuItem.Command = GenreContextMenuItemSelectedCommand;
                                    menuItem.CommandParameter = genreString;

                                    toggleButton.ContextMenu.Items.Add(menuItem);
                                }

                                toggleButton.ContextMenu.PlacementTarget = toggleButton;
                                toggleButton.ContextMenu.Placement = PlacementMode.Bottom;
                                toggleButton.ContextMenu.VerticalOffset = 2;
                                toggleButton.ContextMenu.HorizontalOffset = 1;
                                // Removing the handler before adding it keeps a single
                                // subscription, however many times the menu is reopened.
                                toggleButton.ContextMenu.Closed -= OnGenreAndEqualizerContextMenuClosed;
                                toggleButton.ContextMenu.Closed += OnGenreAndEqualizerContextMenuClosed;
                                toggleButton.ContextMenu.IsOpen = true;
                            }
                        }
                    }
                }
            }
        }      
        #endregion

        #region EqualizerToggleButtonClickedCommand
        public ICommand EqualizerToggleButtonClickedCommand
        {
            get
            {
                if (_equalizerToggleButtonClickedCommand == null)
                    _equalizerToggleButtonClickedCommand = new RelayCommand(EqualizerToggleButtonClickedCommand_Execute,
                        param => true);
                return _equalizerToggleButtonClickedCommand;
            }
        }


        /// <summary>
        /// Records the clicked row as the target. While the button is checked, it rebuilds the menu
        /// from the host equalizer list, checks the entry at the row's stored equalizer index, and
        /// opens the menu below the button. Each entry passes its index, not its name, to
        /// EqualizerContextMenuItemSelectedCommand.
        /// </summary>
        public void EqualizerToggleButtonClickedCommand_Execute(object sender)
        {
            RoutedEventArgs routedEventArgs = sender as RoutedEventArgs;

            if (routedEventArgs != null)
            {
                ToggleButton toggleButton = routedEventArgs.OriginalSource as ToggleButton;
                if (toggleButton != null)
                {
                    GenreAndEqualizerTargetItem = toggleButton.DataContext as DataRowView;

                    if (toggleButton.IsChecked == true)
                    {
                        if (toggleButton.ContextMenu != null)
                        {

                            // Context Menu : EQ
                            toggleButton.ContextMenu.Items.Clear();
                            if (Plugin != null && Plugin.PluginHost != null && Plugin.PluginHost.MetadataManager != null && Plugin.PluginHost.MetadataManager.EqualizerList != null)
                            {
                                // The row's Equalizer value is parsed as an int, and -1 leaves
                                // every entry unchecked. Example: with the list ["A","B"] and a
                                // stored "1", only "B" is checked.
                                Int32 currentUserEq = int.Parse(GenreAndEqualizerTargetItem["Equalizer"].ToString());

                                foreach (var item in Plugin.PluginHost.MetadataManager.EqualizerList)
                                {
                                    // The index comes from FindIndex on the entry's text, so the
                                    // first matching position is used. If two entries had the same
                                    // name, both would map to the first one's index.
                                    int index = Plugin.PluginHost.MetadataManager.EqualizerList.FindIndex(findEq => findEq == item.ToString());
                                    MenuItem menuItem = new MenuItem();

                                    if (currentUserEq != -1)
                                    {
                                        if (currentUserEq == index)
                                        {
                                            menuItem.IsChecked = true;
                                        }
                                    }

                                    menuItem.Header = item.ToString();
                                    menuItem.Command = EqualizerContextMenuItemSelectedCommand;
                                    menuItem.CommandParameter = index;

                                    toggleButton.ContextMenu.Items.Add(menuItem);
                                }

                                toggleButton.ContextMenu.PlacementTarget = toggleButton;
                                toggleButton.ContextMenu.Placement = PlacementMode.Bottom;
                                toggleButton.ContextMenu.VerticalOffset = 2;
                                toggleButton.ContextMenu.HorizontalOffset = 1;
                                // Removing before adding keeps one Closed subscription, the same
                                // handler the genre menu uses.
                                toggleButton.ContextMenu.Closed -= OnGenreAndEqualizerContextMenuClosed;
                                toggleButton.ContextMenu.Closed += OnGenreAndEqualizerContextMenuClosed;
                                toggleButton.ContextMenu.IsOpen = true;
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
