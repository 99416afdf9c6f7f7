/*
 * Code-behind for a WPF music library control that passes list, thumbnail, rating, splitter and
 * menu events to a MusicManagerVM taken from DataContext, and keeps the view's state in step with
 * it. Six dependency properties are bound two-way to view model properties of the same names in
 * the Loaded handler. Their callbacks set radio buttons and reapply the stored sort for list,
 * thumbnail or grouped mode. Visible list columns and widths persist in application settings, are
 * rebuilt into a shared GridView at load, and hidden columns wait in columnList. The details pane
 * opens and closes through a column-width animation started from a background worker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Kies.Interface.Database;
using Kies.Interface.Multimedia.Metadata;
using Kies.Locale.Resources;
using Kies.Plugin.MusicManager.Converters;
using Kies.UI.Controls;
using Kies.UI.Util;
using SortMember = Kies.UI.Controls.SortableListView.SortMember;

namespace Kies.Plugin.MusicManager
{
    public partial class MusicManagerView : UserControl
    {
        /// <summary>
        /// Decides whether the Lyrics column can appear: GetHeaders skips a saved Lyrics entry
        /// while it is false, and both default column lists add Lyrics only when it is true. It
        /// must be set before the Loaded handler runs, because InitMusicListView reads it there.
        /// </summary>
        public bool IsLyricsServiceAvailable = false;

        /// <summary>
        /// One remembered sort per mode: this slot serves the list view and any group type other
        /// than Album, Genre or Artist. The Loaded handler fills all four slots, and
        /// ui_lsvList_SortChangedEvent replaces the one for the current mode.
        /// </summary>
        private SortMember ListSortType;
        /// <summary>
        /// Sort reapplied when the grouped view is grouped by album; its default key is TrackNo.
        /// </summary>
        private SortMember AlbumSortType;
        /// <summary>
        /// Sort reapplied when the grouped view is grouped by genre; its default key is Album.
        /// </summary>
        private SortMember GenreSortype;
        /// <summary>
        /// Sort reapplied when the grouped view is grouped by artist; its default key is Album.
        /// </summary>
        private SortMember ArtistSorttype;

        /// <summary>
        /// Written by MusicGroupSelectedIndexChanged with each new value of the bound
        /// MusicGroupSelectedIndex property.
        /// </summary>
        private int LastSelectedIndex;

        /// <summary>
        /// Last measured widths of the tab border and of the radio-button grid inside it; their
        /// difference, EmptyArea, is the room left for the zoom slider.
        /// </summary>
        double SavebrdTabAreaWidth;
        double SaveTabAreardbGridWidth;
        double EmptyArea;

        /// <summary>
        /// Threshold width for the slider grid: it is compared with EmptyArea in Loaded and
        /// ui_brdTabArea_SizeChanged, and, less 4, with the grid's own width in
        /// ui_scale_sliderGrid_SizeChanged.
        /// </summary>
        double Savescale_sliderWidth = 147.99650013488832;

        /// <summary>
        /// Set the first time ChangeListType switches to List, so only that switch sorts; later
        /// switches to List keep whatever order the list has.
        /// </summary>
        private bool IsFirstSorted = false;

        /// <summary>
        /// Static, so every instance of this control shares one GridView through the view property;
        /// InitMusicListView replaces it with the ui_lsvGridView resource.
        /// </summary>
        private static GridView _view;

        /// <summary>
        /// Columns taken out of the grid but kept alive, so AddListViewColumn can put the same
        /// column object back with its templates; RemoveListViewColumn adds to it and
        /// AddListViewColumn removes from it.
        /// </summary>
        private List<SortableGridViewColumn> columnList = new List<SortableGridViewColumn>();

        /// <summary>
        /// Position of the right-clicked header, counted by ListViewHeader_ContextMenu_Opened;
        /// AddListViewColumn uses it as the insertion point, and 0 means append at the end.
        /// </summary>
        private int currentHederindex;

        /// <summary>
        /// Created once by ShowDetailedView and reused for both directions, so its Completed
        /// handler is attached only once; From and To are reset before each run.
        /// </summary>
        private ColumnDefinitionAnimation gla;

        /// <summary>
        /// Direction of the animation in flight, true for opening; gla_Completed reads it to decide
        /// the pane's final width and MinWidth.
        /// </summary>
        private bool isNotShowingRichInfo;

        /// <summary>
        /// Width the pane returns to when it opens. A default GridLength is Auto, so the first
        /// opening uses 240; closing and splitter drags then store the real width.
        /// </summary>
        private GridLength savedLength;

        /// <summary>
        /// Created on the first ShowDetailedView call; while it is busy, further open or close
        /// requests are ignored.
        /// </summary>
        private BackgroundWorker bgwAnimation;

        /// <summary>
        /// Defaults to List; every change, including one pushed in by the two-way binding, goes
        /// through ChangeListType.
        /// </summary>
        public static readonly DependencyProperty MusicListViewProperty =
            DependencyProperty.Register(
                                       "MusicListView",
                                       typeof(MusicListView),
                                       typeof(MusicManagerView),
                                       new PropertyMetadata(MusicListView.List, new PropertyChangedCallback(MusicListViewChanged))
                                       );

        private static void MusicListViewChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is MusicManagerView muv)
            {
                muv.ChangeListType((MusicListView)e.NewValue);
            }
        }

        public MusicListView MusicListView
        {
            get
            {
                return (MusicListView)GetValue(MusicListViewProperty);
            }
            set
            {
                SetValue(MusicListViewProperty, value);
            }
        }

        /// <summary>
        /// Sort direction for the groups of the groupingSource collection view; each change calls
        /// ChangeSortType.
        /// </summary>
        public static readonly DependencyProperty SortTypeProperty =
            DependencyProperty.Register(
                                       "SortType",
                                       typeof(ListSortDirection),
                                       typeof(MusicManagerView),
                                       new PropertyMetadata(ListSortDirection.Ascending, new PropertyChangedCallback(OnSortTypeChanged))
                                       );

        private static void OnSortTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is MusicManagerView muv)
            {
                muv.ChangeSortType((ListSortDirection)e.NewValue);
            }
        }

        public ListSortDirection SortType
        {
            get
            {
                return (ListSortDirection)GetValue(SortTypeProperty);
            }
            set
            {
                SetValue(SortTypeProperty, value);
            }
        }

        /// <summary>
        /// Replaces every sort description on the groupingSource resource with a single GroupName
        /// sort in the given direction. FindResource throws when the key is missing, so the null
        /// check only covers a resource of another type. Example: passing Descending leaves exactly
        /// one description, GroupName Descending.
        /// </summary>
        public void ChangeSortType(ListSortDirection _SortType)
        {
            var src = FindResource("groupingSource") as CollectionViewSource;
            if (src != null)
            {
                src.SortDescriptions.Clear();

                if (src.SortDescriptions.Count == 0)
                    src.SortDescriptions.Add(new SortDescription("GroupName", _SortType));
            }
        }

        /// <summary>
        /// A request flag: the view model sets it to true, the view refreshes and writes false
        /// back, and the two-way binding clears the view model's flag so the next true is a real
        /// change again.
        /// </summary>
        public static readonly DependencyProperty IsNeedListViewRefreshProperty =
                   DependencyProperty.Register("IsNeedListViewRefresh",
                                                typeof(bool),
                                                typeof(MusicManagerView),
                                                new PropertyMetadata(false, new PropertyChangedCallback(IsNeedListViewRefreshCall))
                                                );

        private static void IsNeedListViewRefreshCall(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is MusicManagerView muv)
            {
                muv.IsNeedListViewRefreshBack();
            }
        }

        public bool IsNeedListViewRefresh
        {
            get
            {
                return (bool)GetValue(IsNeedListViewRefreshProperty);
            }
            set
            {
                SetValue(IsNeedListViewRefreshProperty, value);
            }
        }

        /// <summary>
        /// Items.Refresh can drop the selection, so the selected items are copied first and
        /// re-added afterwards when they are still missing. The foreach casts each item to
        /// DataRowView, so the list must hold DataRowView items; an item of any other type throws
        /// here. Setting false at the end raises the callback again, but this method then does
        /// nothing.
        /// </summary>
        public void IsNeedListViewRefreshBack()
        {
            if (IsNeedListViewRefresh)
            {
                object[] selectedItems = new object[ui_lsvList.SelectedItems.Count];
                ui_lsvList.SelectedItems.CopyTo(selectedItems, 0);

                ui_lsvList.Items.Refresh();

                foreach (DataRowView dv in selectedItems)
                {
                    if (!ui_lsvList.SelectedItems.Contains(dv))
                        ui_lsvList.SelectedItems.Add(dv);
                }

                IsNeedListViewRefresh = false;
            }
        }

        /// <summary>
        /// Each change runs SortupdateBack and then RefreshPlayList. Because SortupdateBack writes
        /// false, a true request changes the property a second time inside the first callback, so
        /// RefreshPlayList runs in the nested callback and again in the outer one.
        /// </summary>
        public static readonly DependencyProperty SortupdateProperty =
                DependencyProperty.Register("Sortupdate",
                                             typeof(bool),
                                             typeof(MusicManagerView),
                                             new PropertyMetadata(false, new PropertyChangedCallback(SortupdateCall))
                                             );

        private static void SortupdateCall(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is MusicManagerView muv)
            {
                muv.SortupdateBack();

                var dataContext = muv.DataContext as MusicManagerVM;
                if (dataContext != null)
                {
                    dataContext.RefreshPlayList();
                }
            }
        }

        public bool Sortupdate
        {
            get
            {
                return (bool)GetValue(SortupdateProperty);
            }
            set
            {
                SetValue(SortupdateProperty, value);
            }
        }

        /// <summary>
        /// Reapplies the stored sort for the current mode when the view model sets Sortupdate to
        /// true. While ui_grdMusicDefaultView is shown, the request is only cleared. Both view
        /// radio buttons are unchecked first, so re-checking one always raises its Checked event,
        /// and with it the view model's view command, even when it was already checked. Thumbnail
        /// mode is not sorted; any value other than List or Thumbnail counts as grouped, sorted by
        /// the slot for MusicGroupType.
        /// </summary>
        public void SortupdateBack()
        {
            if (this.ui_grdMusicDefaultView.Visibility == Visibility.Visible)
            {
                this.Sortupdate = false;
                return;
            }

            if (!this.Sortupdate)
            {
                return;
            }

            ui_rdbList.IsChecked = false;
            ui_rdbThumbnail.IsChecked = false;

            if (MusicListView == MusicListView.List)
            {
                ui_lsvList.Sort(ListSortType, ui_lsvList);
                ui_rdbList.IsChecked = true;
            }
            else if (MusicListView == MusicListView.Thumbnail)
            {
                ui_rdbThumbnail.IsChecked = true;
            }
            else
            {
                if (MusicGroupType == MusicGroupType.Album)
                {
                    ui_lsvList.Sort(AlbumSortType, ui_lsvList);
                }
                else if (MusicGroupType == MusicGroupType.Genre)
                {
                    ui_lsvList.Sort(GenreSortype, ui_lsvList);
                }
                else if (MusicGroupType == MusicGroupType.Artist)
                {
                    ui_lsvList.Sort(ArtistSorttype, ui_lsvList);
                }
                else
                {
                    ui_lsvList.Sort(ListSortType, ui_lsvList);
                }
            }

            Sortupdate = false;
        }

        /// <summary>
        /// Set by ui_scale_slider_ValueChanged: Visible when the slider value is above 135,
        /// Collapsed otherwise.
        /// </summary>
        public static readonly DependencyProperty PlayButtonImageVisibilityProperty =
            DependencyProperty.Register("PlayButtonImageVisibility",
                                         typeof(Visibility),
                                         typeof(MusicManagerView),
                                         new PropertyMetadata(Visibility.Visible)
                                         );

        public Visibility PlayButtonImageVisibility
        {
            get
            {
                return (Visibility)GetValue(PlayButtonImageVisibilityProperty);
            }
            set
            {
                SetValue(PlayButtonImageVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Each change, including the first value pushed by the binding in Loaded, updates the
        /// grouping radio buttons through MusicGroupTypeChanged.
        /// </summary>
        public static readonly DependencyProperty MusicGroupTypeProperty =
                DependencyProperty.Register("MusicGroupType",
                                             typeof(MusicGroupType),
                                             typeof(MusicManagerView),
                                             new PropertyMetadata(default(MusicGroupType), new PropertyChangedCallback(MusicGroupTypePropertyChanged))
                                             );

        private static void MusicGroupTypePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is MusicManagerView muv)
            {
                muv.MusicGroupTypeChanged((MusicGroupType)e.NewValue);
            }
        }

        public MusicGroupType MusicGroupType
        {
            get
            {
                return (MusicGroupType)GetValue(MusicGroupTypeProperty);
            }
            set
            {
                SetValue(MusicGroupTypeProperty, value);
            }
        }

        /// <summary>
        /// All three buttons are cleared, then exactly one is checked. Genre and Artist map to
        /// their own buttons, and every other value, including the default, checks Album. Loaded
        /// also calls this with the saved group type before the binding exists.
        /// </summary>
        public void MusicGroupTypeChanged(MusicGroupType GroupType)
        {
            ui_rdbAlbum.IsChecked = false;
            ui_rdbArtist.IsChecked = false;
            ui_rdbGenre.IsChecked = false;

            if (GroupType == MusicGroupType.Genre)
            {
                ui_rdbGenre.IsChecked = true;
            }
            else if (GroupType == MusicGroupType.Artist)
            {
                ui_rdbArtist.IsChecked = true;
            }
            else
            {
                ui_rdbAlbum.IsChecked = true;
            }
        }

        /// <summary>
        /// Its callback only copies the new value into LastSelectedIndex.
        /// </summary>
        public static readonly DependencyProperty MusicGroupSelectedIndexProperty =
                DependencyProperty.Register("MusicGroupSelectedIndex",
                                             typeof(int),
                                             typeof(MusicManagerView),
                                             new PropertyMetadata(0, new PropertyChangedCallback(MusicGroupSelectedIndexPropertyChanged))
                                             );

        private static void MusicGroupSelectedIndexPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is MusicManagerView muv)
            {
                muv.MusicGroupSelectedIndexChanged((int)e.NewValue);
            }
        }

        public int MusicGroupSelectedIndex
        {
            get
            {
                return (int)GetValue(MusicGroupSelectedIndexProperty);
            }
            set
            {
                SetValue(MusicGroupSelectedIndexProperty, value);
            }
        }

        public void MusicGroupSelectedIndexChanged(int selectedindex)
        {
            LastSelectedIndex = selectedindex;
        }


        /// <summary>
        /// Applies a view mode while the default view grid is hidden; while it is shown, the call
        /// is ignored and the radio buttons stay as IsVisibleChanged left them. List sorts only on
        /// the first switch and scrolls the first selected item into view. Thumbnail scrolls to its
        /// selected index and calls ui_brdTabArea_SizeChanged with nulls, which ignores its
        /// arguments, to recheck room for the slider. Any other value is the grouped view and is
        /// sorted each time by the slot for MusicGroupType.
        /// </summary>
        public void ChangeListType(MusicListView MusicListViewKind)
        {
            if (this.ui_grdMusicDefaultView.Visibility == Visibility.Visible)
            {
                return;
            }

            ui_rdbList.IsChecked = false;
            ui_rdbThumbnail.IsChecked = false;

            if (MusicListViewKind == MusicListView.List)
            {
                if (!this.IsFirstSorted)
                {
                    ui_lsvList.Sort(ListSortType, ui_lsvList);
                    this.IsFirstSorted = true;
                }

                ui_rdbList.IsChecked = true;

                if (ui_lsvList.SelectedItems.Count > 0)
                {
                    ui_lsvList.ScrollIntoView(ui_lsvList.SelectedItems[0]);
                }
            }
            else if (MusicListViewKind == MusicListView.Thumbnail)
            {
                ui_rdbThumbnail.IsChecked = true;
                ui_lsvThumbnail.ScrollToViewByIndex(ui_lsvThumbnail.SelectedIndex);
                ui_brdTabArea_SizeChanged(null, null);
            }
            else
            {
                if (MusicGroupType == MusicGroupType.Album)
                {
                    ui_lsvList.Sort(AlbumSortType, ui_lsvList);
                }
                else if (MusicGroupType == MusicGroupType.Genre)
                {
                    ui_lsvList.Sort(GenreSortype, ui_lsvList);
                }
                else if (MusicGroupType == MusicGroupType.Artist)
                {
                    ui_lsvList.Sort(ArtistSorttype, ui_lsvList);
                }
                else
                {
                    ui_lsvList.Sort(ListSortType, ui_lsvList);
                }
            }
        }

        private void UpdateSortList()
        {
        }


        /// <summary>
        /// Must be set before Loaded for the equalizer converter to get names; when it is null, the
        /// converter keeps whatever list it had.
        /// </summary>
        public IMetadataManager IMetadataManager;

        /// <summary>
        /// Only the loaded, default-view visibility and view radio-button handlers are wired here;
        /// the other handlers in this class are referenced from XAML.
        /// </summary>
        public MusicManagerView()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(MusicManagerView_Loaded);

            this.ui_grdMusicDefaultView.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ui_grdMusicDefaultView_IsVisibleChanged);

            this.ui_rdbList.Checked += new RoutedEventHandler(ui_rdbList_Checked);
            this.ui_rdbList.Unchecked += new RoutedEventHandler(ui_rdbList_Unchecked);

            this.ui_rdbThumbnail.Unchecked += new RoutedEventHandler(ui_rdbThumbnail_Unchecked);
            this.ui_rdbThumbnail.Checked += new RoutedEventHandler(ui_rdbThumbnail_Checked);
        }

        /// <summary>
        /// Null when DataContext is not a MusicManagerVM; the handlers below dereference it without
        /// checks, so they assume that DataContext has been set.
        /// </summary>
        private MusicManagerVM VM
        {
            get { return DataContext as MusicManagerVM; }
        }

        /// <summary>
        /// Runs whenever the button becomes checked, by click or by code in ChangeListType,
        /// SortupdateBack or the IsVisibleChanged handler.
        /// </summary>
        private void ui_rdbThumbnail_Checked(object sender, RoutedEventArgs e)
        {
            VM.ThumnailViewCheckedCommand.Execute(null);
        }

        private void ui_rdbThumbnail_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void ui_rdbList_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on every check of the list button, including the re-checks made by SortupdateBack
        /// and ChangeListType.
        /// </summary>
        private void ui_rdbList_Checked(object sender, RoutedEventArgs e)
        {
            VM.ListViewCheckedCommand.Execute(null);
        }

        private void ui_lsvList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VM.ItemSelectionChangedCommand.Execute(e);
        }

        private void ui_lsvList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            VM.DoubleClickCommand.Execute(e);
        }

        private void ui_lsvList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            VM.PreviewMouseDownCommand.Execute(e);
        }

        /// <summary>
        /// The command runs first, so IsShowMainContextMenu reflects this opening before the line
        /// below reads it.
        /// </summary>
        private void ui_lsvList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            VM.ContextMenuOpeningCommand.Execute(e);
            // The song menu opens only over a selection; a column header's own menu always opens.
            e.Handled = !VM.IsShowMainContextMenu && VisualTreeSearch.FindByParentType((DependencyObject)e.OriginalSource, typeof(GridViewColumnHeader)) == null;
        }

        private void OnListPreviewKeyDown(object sender, KeyEventArgs e)
        {
            VM.PreViewShortKeyCommand.Execute(e);
        }

        private void ui_lsvThumbnail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VM.ThumbnailViewItemSelectionChangedCommand.Execute(e);
        }

        private void ui_lsvThumbnail_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            VM.ThumbnailViewDoubleClickCommand.Execute(e);
        }

        private void OnGroupPlayPausePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VM.MusicGroupPlayPauseCommand.Execute(e);
        }

        /// <summary>
        /// Each star's Tag must be a numeric string, for example "3"; the cast or int.Parse throws
        /// for any other Tag.
        /// </summary>
        private void OnRatingStarMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            VM.RatingValueChangeCommand.Execute(int.Parse((string)((FrameworkElement)sender).Tag));
        }

        private void OnEditableTextChanged(object sender, EditableTextChangedEventArgs e)
        {
            VM.ListViewColumnEditableTextChangedCommand.Execute(e);
        }

        private void OnGridSplitterDragStarted(object sender, DragStartedEventArgs e)
        {
            VM.RichInfoViewDragStartedCommand.Execute(e);
        }

        /// <summary>
        /// Runs once: the handler unsubscribes itself, so reloading the control does not repeat
        /// this setup. Order matters here. The four sort slots are filled before the bindings,
        /// because a binding that pushes a new value runs ChangeListType or SortupdateBack, which
        /// sort with these slots. The saved view is applied after the bindings.
        /// </summary>
        private void MusicManagerView_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsLoaded)
            {
                Loaded -= new RoutedEventHandler(MusicManagerView_Loaded);
            }

            // The saved view and grouping reach the view model before they are read below.
            VM.MusicManagerViewLoadedCommand.Execute(null);

            //initialize MusicListView
            MusicListView savedListView = (MusicListView)Properties.Settings.Default.MusicListViewType;
            // The saved group type is read from the MusicThumbnailType setting and shown on the
            // radio buttons at once, before the MusicGroupType binding exists.
            MusicGroupType savedGroupType = (MusicGroupType)Properties.Settings.Default.MusicThumbnailType;
            MusicGroupTypeChanged(savedGroupType);


            // Columns are arranged before the bindings below can trigger a sort or a list refresh.
            InitMusicListView();
            // One-shot handler: the first double-click may open the details pane, then
            // OnLsvOneMouseDoubleClick removes itself.
            ui_lsvList.MouseDoubleClick += new MouseButtonEventHandler(OnLsvOneMouseDoubleClick);

            // The equalizer column's converter turns an index into a name through this list.
            var converter = this.FindResource("EqualizerIndexToNameConverter") as EqualizerIndexToNameConverter;
            if (converter != null && IMetadataManager != null)
            {
                converter.EqualizerNameList = IMetadataManager.EqualizerList;
            }

            // A single list instance becomes BaseSortList of all four sort slots, so changing its
            // contents would affect every slot.
            var metaListTemp = new List<string>();
            metaListTemp.Add("Title");
            metaListTemp.Add("Artist");
            metaListTemp.Add("Album");
            metaListTemp.Add("DateAdded");

            // Default sorts, all ascending at primary level: list by Title, album groups by
            // TrackNo, genre and artist groups by Album.
            this.ListSortType.SortDirection = ListSortDirection.Ascending;
            this.ListSortType.SortName = "Title";
            this.ListSortType.SortLevel = SortKind.Primary;
            this.ListSortType.BaseSortList = metaListTemp;

            this.AlbumSortType.SortDirection = ListSortDirection.Ascending;
            this.AlbumSortType.SortName = "TrackNo";
            this.AlbumSortType.SortLevel = SortKind.Primary;
            this.AlbumSortType.BaseSortList = metaListTemp;

            this.GenreSortype.SortDirection = ListSortDirection.Ascending;
            this.GenreSortype.SortName = "Album";
            this.GenreSortype.SortLevel = SortKind.Primary;
            this.GenreSortype.BaseSortList = metaListTemp;

            this.ArtistSorttype.SortDirection = ListSortDirection.Ascending;
            this.ArtistSorttype.SortName = "Album";
            this.ArtistSorttype.SortLevel = SortKind.Primary;
            this.ArtistSorttype.BaseSortList = metaListTemp;

            // No Source is given, so each path resolves against DataContext. When a binding is
            // set, the view model's value is pushed in, and a value that differs from the current
            // one raises the matching callback.
            var SortTypeBinding = new Binding("SortType");
            SortTypeBinding.Mode = BindingMode.TwoWay;
            SetBinding(SortTypeProperty, SortTypeBinding);

            var MusicListViewBinding = new Binding("MusicListView");
            MusicListViewBinding.Mode = BindingMode.TwoWay;
            SetBinding(MusicListViewProperty, MusicListViewBinding);

            var MusicGroupTypeBinding = new Binding("MusicGroupType");
            MusicGroupTypeBinding.Mode = BindingMode.TwoWay;
            SetBinding(MusicGroupTypeProperty, MusicGroupTypeBinding);

            var MusicGroupSelectedIndexBinding = new Binding("MusicGroupSelectedIndex");
            MusicGroupSelectedIndexBinding.Mode = BindingMode.TwoWay;
            SetBinding(MusicGroupSelectedIndexProperty, MusicGroupSelectedIndexBinding);

            var IsNeedListViewRefreshBinding = new Binding("IsNeedListViewRefresh");
            IsNeedListViewRefreshBinding.Mode = BindingMode.TwoWay;
            SetBinding(IsNeedListViewRefreshProperty, IsNeedListViewRefreshBinding);

            var SortupdateBinding = new Binding("Sortupdate");
            SortupdateBinding.Mode = BindingMode.TwoWay;
            SetBinding(SortupdateProperty, SortupdateBinding);

            // Applies the saved view even when the MusicListView binding has already pushed a
            // value; in List mode IsFirstSorted keeps this from sorting twice.
            ChangeListType(savedListView);


            // Hides the slider when the free width is smaller than the threshold; it is only
            // collapsed here, and ui_brdTabArea_SizeChanged can show it again.
            SavebrdTabAreaWidth = ui_brdTabArea.ActualWidth;

            SaveTabAreardbGridWidth = ui_TabAreardbGrid.ActualWidth;

            EmptyArea = SavebrdTabAreaWidth - SaveTabAreardbGridWidth;
            if (EmptyArea < Savescale_sliderWidth)
            {
                this.ui_scale_sliderGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// When the default view grid appears, both view buttons are cleared and disabled. When it
        /// hides, List is re-enabled, Thumbnail follows IsThumbnailModeAvailable, and the button
        /// for the saved MusicListViewType is checked, which raises Checked and its view model
        /// command. SetCurrentValue changes IsEnabled without removing a binding that may be set on
        /// it.
        /// </summary>
        private void ui_grdMusicDefaultView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool)
            {
                ui_rdbList.IsChecked = false;
                ui_rdbThumbnail.IsChecked = false;
                if ((bool)e.NewValue)
                {
                    ui_rdbList.IsEnabled = false;
                    ui_rdbThumbnail.SetCurrentValue(IsEnabledProperty, false);
                    return;
                }
                ui_rdbList.IsEnabled = true;
                ui_rdbThumbnail.SetCurrentValue(IsEnabledProperty, VM.IsThumbnailModeAvailable);
                if (Properties.Settings.Default.MusicListViewType == (int)MusicListView.List)
                {
                    ui_rdbList.IsChecked = true;
                    return;
                }

                ui_rdbThumbnail.IsChecked = true;
            }
        }

        /// <summary>
        /// Creates an empty GridView on first access when nothing has been assigned yet;
        /// InitMusicListView assigns the XAML resource before it reads columns.
        /// </summary>
        public static GridView view
        {
            get
            {
                if (_view == null)
                {
                    _view = new GridView();
                }

                return _view;
            }
            set
            {
                _view = value;
            }
        }

        /// <summary>
        /// Turns the saved resource names into the localized header texts, in saved order, so they
        /// can be compared with each column's Header text. Names not in the chain are skipped, and
        /// Lyrics is kept only while IsLyricsServiceAvailable is true. Example: saved
        /// ["Res.MNU_Title", "Res.MNU_Lyrics"] with lyrics unavailable gives just the localized
        /// title text.
        /// </summary>
        private ArrayList GetHeaders()
        {
            ArrayList array = new ArrayList();
            foreach (object obj in Properties.Settings.Default.MusicColumnHeader)
            {
                if (obj.ToString() == "Res.MNU_Title")
                {
                    array.Add(Kies.Locale.Resources.Res.MNU_Title);
                }
                else if (obj.ToString() == "Res.MNU_DiscInfoMusicArtist")
                {
                    array.Add(Res.MNU_DiscInfoMusicArtist);
                }
                else if (obj.ToString() == "Res.MNU_DiscComposer")
                {
                    array.Add(Res.MNU_DiscComposer);
                }
                else if (obj.ToString() == "Res.MNU_Album")
                {
                    array.Add(Res.MNU_Album);
                }
                else if (obj.ToString() == "Res.MNU_AlbumArtist")
                {
                    array.Add(Res.MNU_AlbumArtist);
                }
                else if (obj.ToString() == "Res.MNU_DiscInfoDiscNum")
                {
                    array.Add(Res.MNU_DiscInfoDiscNum);
                }
                else if (obj.ToString() == "Res.MNU_DiscInfoTrackNum")
                {
                    array.Add(Res.MNU_DiscInfoTrackNum);
                }
                else if (obj.ToString() == "Res.MNU_Year")
                {
                    array.Add(Res.MNU_Year);
                }
                else if (obj.ToString() == "Res.MNU_Preference")
                {
                    array.Add(Res.MNU_Preference);
                }
                else if (obj.ToString() == "Res.MNU_Score")
                {
                    array.Add(Res.MNU_Score);
                }
                else if (obj.ToString() == "Res.MNU_LastPlayDate")
                {
                    array.Add(Res.MNU_LastPlayDate);
                }
                else if (obj.ToString() == "Res.MNU_AddedDate")
                {
                    array.Add(Res.MNU_AddedDate);
                }
                else if (obj.ToString() == "Res.MNU_RevisionDate")
                {
                    array.Add(Res.MNU_RevisionDate);
                }
                else if (obj.ToString() == "Res.MNU_PlayingTime")
                {
                    array.Add(Res.MNU_PlayingTime);
                }
                else if (obj.ToString() == "Res.MNU_PlayCount")
                {
                    array.Add(Res.MNU_PlayCount);
                }
                else if (obj.ToString() == "Res.MNU_Genre")
                {
                    array.Add(Res.MNU_Genre);
                }
                else if (obj.ToString() == "Res.MNU_FileSize")
                {
                    array.Add(Res.MNU_FileSize);
                }
                else if (obj.ToString() == "Res.MNU_FileFormat")
                {
                    array.Add(Res.MNU_FileFormat);
                }
                else if (obj.ToString() == "Res.MNU_DiscInfoEequalizer")
                {
                    array.Add(Res.MNU_DiscInfoEequalizer);
                }
                else if (obj.ToString() == "Res.MNU_DiscOptBitrate")
                {
                    array.Add(Res.MNU_DiscOptBitrate);
                }
                else if (obj.ToString() == "Res.MNU_Routee")
                {
                    array.Add(Res.MNU_Routee);
                }
                else if (obj.ToString() == "Res.MNU_Lyrics" && IsLyricsServiceAvailable)
                {
                    array.Add(Res.MNU_Lyrics);
                }
            }
            return array;
        }

        /// <summary>
        /// Inverse of GetHeaders: maps a localized header text back to the resource name stored in
        /// settings, and returns an empty string for text that matches none. If two resources
        /// localize to the same text, the first in the chain wins.
        /// </summary>
        public string GetResourceName(string strHeaderInfo)
        {
            if (strHeaderInfo == Kies.Locale.Resources.Res.MNU_Title)
            {
                return "Res.MNU_Title";
            }
            else if (strHeaderInfo == Res.MNU_DiscInfoMusicArtist)
            {
                return "Res.MNU_DiscInfoMusicArtist";
            }
            else if (strHeaderInfo == Res.MNU_DiscComposer)
            {
                return "Res.MNU_DiscComposer";
            }
            else if (strHeaderInfo == Res.MNU_Album)
            {
                return "Res.MNU_Album";
            }
            else if (strHeaderInfo == Res.MNU_AlbumArtist)
            {
                return "Res.MNU_AlbumArtist";
            }
            else if (strHeaderInfo == Res.MNU_DiscInfoDiscNum)
            {
                return "Res.MNU_DiscInfoDiscNum";
            }
            else if (strHeaderInfo == Res.MNU_DiscInfoTrackNum)
            {
                return "Res.MNU_DiscInfoTrackNum";
            }
            else if (strHeaderInfo == Res.MNU_Year)
            {
                return "Res.MNU_Year";
            }
            else if (strHeaderInfo == Res.MNU_Preference)
            {
                return "Res.MNU_Preference";
            }
            else if (strHeaderInfo == Res.MNU_Score)
            {
                return "Res.MNU_Score";
            }
            else if (strHeaderInfo == Res.MNU_LastPlayDate)
            {
                return "Res.MNU_LastPlayDate";
            }
            else if (strHeaderInfo == Res.MNU_AddedDate)
            {
                return "Res.MNU_AddedDate";
            }
            else if (strHeaderInfo == Res.MNU_RevisionDate)
            {
                return "Res.MNU_RevisionDate";
            }
            else if (strHeaderInfo == Res.MNU_PlayingTime)
            {
                return "Res.MNU_PlayingTime";
            }
            else if (strHeaderInfo == Res.MNU_PlayCount)
            {
                return "Res.MNU_PlayCount";
            }
            else if (strHeaderInfo == Res.MNU_Genre)
            {
                return "Res.MNU_Genre";
            }
            else if (strHeaderInfo == Res.MNU_FileSize)
            {
                return "Res.MNU_FileSize";
            }
            else if (strHeaderInfo == Res.MNU_FileFormat)
            {
                return "Res.MNU_FileFormat";
            }
            else if (strHeaderInfo == Res.MNU_DiscInfoEequalizer)
            {
                return "Res.MNU_DiscInfoEequalizer";
            }
            else if (strHeaderInfo == Res.MNU_DiscOptBitrate)
            {
                return "Res.MNU_DiscOptBitrate";
            }
            else if (strHeaderInfo == Res.MNU_Routee)
            {
                return "Res.MNU_Routee";
            }
            else if (strHeaderInfo == Res.MNU_Lyrics)
            {
                return "Res.MNU_Lyrics";
            }
            
            return "";
        }
        
        /// <summary>
        /// Rebuilds the grid to match the saved column names and widths. Missing settings are
        /// seeded with the default names and an empty width list. Each header-less column keeps its
        /// own index as its key; a titled column gets its place in headerList plus the count of
        /// header-less columns seen so far; titled columns not in the list go to columnList.
        /// Example: columns [blank, Album, Title, Year] with list [Title, Album] give keys blank 0,
        /// Album 2, Title 1, and rebuild as blank, Title, Album, with Year hidden. Dictionary.Add
        /// throws if two columns get the same key.
        /// </summary>
        private void InitMusicListView()
        {
            view = this.FindResource("ui_lsvGridView") as GridView;

            if (Properties.Settings.Default.MusicColumnHeader == null || Properties.Settings.Default.MusicColumnHeader.Count <= 0)
            {
                Properties.Settings.Default.MusicColumnHeader = new ArrayList();
                Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_Title");
                Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_PlayingTime");
                if (IsLyricsServiceAvailable)
                {
                    Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_Lyrics");
                }
                Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_DiscInfoMusicArtist");
                Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_Album");
                Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_Genre");
                Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_Preference");
            }

            if (Properties.Settings.Default.MusicColumnHeaderSize == null)
            {
                Properties.Settings.Default.MusicColumnHeaderSize = new ArrayList();
            }

            var headerList = GetHeaders();

            Dictionary<int, object> columnDictionary = new Dictionary<int, object>();

            int emptyHeaderCount = 0;

            foreach (SortableGridViewColumn gvc in view.Columns)
            {

                bool isAdd = false;
                if (gvc.Header == null)
                {
                    int index = view.Columns.IndexOf(gvc);
                    columnDictionary.Add(index, gvc);
                    emptyHeaderCount++;
                }
                else
                {
                    string headerInfo = gvc.Header.ToString();

                    foreach (Object obj in headerList)
                    {
                        if (headerInfo.Equals(obj.ToString()))
                        {
                            // IndexOf compares with Equals, so it finds the same string that
                            // matched in the loop above.
                            int headerIndex = headerList.IndexOf(headerInfo);
                            columnDictionary.Add(headerIndex + emptyHeaderCount, gvc);
                            isAdd = true;
                            break;
                        }
                    }

                    if (isAdd == false)
                    {
                        columnList.Add(gvc);
                    }
                }
            }

            foreach (SortableGridViewColumn gvc in columnList)
            {
                view.Columns.Remove(gvc);
            }

            // Rebuilding walks the keys in order, so a gap in the keys drops no column.
            view.Columns.Clear();
            foreach (var pair in columnDictionary.OrderBy(p => p.Key))
            {
                view.Columns.Add(pair.Value as SortableGridViewColumn);
            }


            // With no saved widths, the XAML widths of the titled columns are recorded as the
            // starting values. Otherwise saved widths are applied in order. Example: columns
            // [blank, Title, Album] with sizes [283, 175]: blank raises skippedCount to 1, Title
            // at index 1 takes slot 0 (283), Album at index 2 takes slot 1 (175).
            if (Properties.Settings.Default.MusicColumnHeaderSize.Count == 0)
            {
                foreach (var obj in view.Columns)
                {
                    if (obj.Header != null)
                    {
                        Properties.Settings.Default.MusicColumnHeaderSize.Add(obj.Width);
                    }
                }
            }
            else
            {
                int skippedCount = 0;
                foreach (SortableGridViewColumn gvc in view.Columns)
                {
                    if (gvc.Header == null)
                    {
                        skippedCount++;
                    }
                    else
                    {
                        int nCurrendIndex = view.Columns.IndexOf(gvc);

                        // Saved widths are indexed without the header-less columns, so position
                        // minus skippedCount maps a grid column to its width slot. A width list shorter than
                        // the column list leaves the remaining columns at their XAML width.
                        if (Properties.Settings.Default.MusicColumnHeaderSize.Count <= (nCurrendIndex - skippedCount))
                        {
                            skippedCount++;
                        }
                        else if ((nCurrendIndex - skippedCount) < 0)
                        {
                            skippedCount++;
                        }
                        else
                        {
                            // The stored value is unboxed as double, so the width list must hold
                            // doubles, as the branch above records them.
                            gvc.Width = (double)Properties.Settings.Default.MusicColumnHeaderSize[nCurrendIndex - skippedCount];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows a hidden column again for a header menu item; headerName is the localized text.
        /// Nothing happens if the column is already in the grid or is not in columnList. A restored
        /// column gets its last ActualWidth, or 100 when that is NaN or 0. Its resource name is
        /// written at the matching settings position, one less than its grid index, because the
        /// name list has no entry for the header-less column before it.
        /// </summary>
        private void AddListViewColumn(string headerName)
        {
            GridView gridView = ui_lsvList.View as GridView;
            if (gridView == null)
            {
                return;
            }
            bool isExisting = false;

            foreach (SortableGridViewColumn tempColumn in gridView.Columns)
            {
                if (tempColumn.Header != null && headerName.Equals(tempColumn.Header.ToString()))
                {
                    isExisting = true;
                    break;
                }
            }

            if (isExisting)
            {
                return;
            }

            SortableGridViewColumn column = null;
            foreach (SortableGridViewColumn tempColumn in columnList)
            {
                if (headerName.Equals(tempColumn.Header.ToString()))
                {
                    column = tempColumn;
                    break;
                }
            }

            if (column != null)
            {
                if (!double.IsNaN(column.ActualWidth) && column.ActualWidth > 0)
                {
                    column.Width = column.ActualWidth;
                }
                else
                {
                    column.Width = 100;
                }

                // currentHederindex 0, from a click on a header with no column, appends. Below 2
                // the column goes to grid index 2 and name index 1. Otherwise it takes the clicked
                // column's place: a click on grid column 4 inserts at grid 4 and name 3, pushing
                // the clicked column right.
                if (currentHederindex == 0)
                {
                    gridView.Columns.Add(column);
                    Properties.Settings.Default.MusicColumnHeader.Add(GetResourceName(column.HeaderInfo));
                }
                else
                {
                    try
                    {
                        if (currentHederindex < 2)
                        {
                            gridView.Columns.Insert(2, column);
                            Properties.Settings.Default.MusicColumnHeader.Insert(1, GetResourceName(column.HeaderInfo));
                        }
                        else
                        {
                            gridView.Columns.Insert(currentHederindex, column);
                            Properties.Settings.Default.MusicColumnHeader.Insert(currentHederindex - 1, GetResourceName(column.HeaderInfo));
                        }
                    }
                    catch
                    {
                        // An Insert beyond the current count throws ArgumentOutOfRangeException;
                        // the column is then appended to the grid and its name to the end of the
                        // list instead.
                        gridView.Columns.Add(column);
                        Properties.Settings.Default.MusicColumnHeader.Add(GetResourceName(column.HeaderInfo));
                    }
                }
                columnList.Remove(column);
            }
        }

        /// <summary>
        /// Moves the column with the given header text from the grid into columnList and removes
        /// its first matching name from the settings list. Its width is not stored here, so
        /// AddListViewColumn later restores it from ActualWidth.
        /// </summary>
        private void RemoveListViewColumn(string headerName)
        {
            GridView gridView = ui_lsvList.View as GridView;

            SortableGridViewColumn column = null;
            foreach (SortableGridViewColumn tempColumn in gridView.Columns)
            {
                if (tempColumn.Header != null && headerName.Equals(tempColumn.Header.ToString()))
                {
                    column = tempColumn;
                    break;
                }
            }
            if (column != null)
            {
                gridView.Columns.Remove(column);
                if (!columnList.Contains(column))
                {
                    columnList.Add(column);
                    Properties.Settings.Default.MusicColumnHeader.Remove(GetResourceName(column.HeaderInfo));
                }
            }
        }

        /// <summary>
        /// Opens the details pane on the first double-click only when the pane's width is 0 and the
        /// IsRichInfoOpened setting is false. The handler removes itself either way, so later
        /// double-clicks never open the pane from here.
        /// </summary>
        private void OnLsvOneMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (pnlRichInfo.Width.Value == 0 && !Kies.Plugin.MusicManager.Properties.Settings.Default.IsRichInfoOpened)
            {
                ShowDetailedView(true);
            }

            ui_lsvList.MouseDoubleClick -= OnLsvOneMouseDoubleClick;
        }

        /// <summary>
        /// A menu item becoming checked shows the column whose header equals the item's text;
        /// position comes from currentHederindex, set when the menu opened.
        /// </summary>
        private void ListViewHeader_ContextMenu_Checked(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu == null)
            {
                return;
            }

            string header_content = menu.Header.ToString();
            if (string.IsNullOrEmpty(header_content))
            {
                return;
            }
            AddListViewColumn(header_content);
        }

        /// <summary>
        /// At two columns or fewer, hiding is refused and the item is checked again. That re-check
        /// raises Checked, whose AddListViewColumn call returns because the column is still in the
        /// grid.
        /// </summary>
        private void ListViewHeader_ContextMenu_Unchecked(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu == null)
            {
                return;
            }

            GridView gridView = ui_lsvList.View as GridView;

            if (gridView == null)
            {
                return;
            }

            if (gridView.Columns.Count <= 2)
            {
                menu.IsChecked = true;
                return;
            }

            string header_content = menu.Header.ToString();
            if (string.IsNullOrEmpty(header_content))
            {
                return;
            }

            RemoveListViewColumn(header_content);
        }

        /// <summary>
        /// The header check box selects or clears every row in the list; a null IsChecked counts as
        /// unchecked.
        /// </summary>
        private void ListViewHeader_AllCheck_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox chkbx = sender as CheckBox;

            if (chkbx != null)
            {
                if (chkbx.IsChecked == true)
                {
                    this.ui_lsvList.SelectAll();
                }
                else
                {
                    this.ui_lsvList.UnselectAll();
                }
            }
        }

        /// <summary>
        /// Runs each time a header menu opens. It counts the columns before the right-clicked one,
        /// header-less columns included, by comparing header texts. Example: columns [blank, Title,
        /// Time, Artist] with Artist clicked give 3. A header with no Column resets the count to 0,
        /// which AddListViewColumn treats as append. It then checks every menu item whose text
        /// matches a visible column and unchecks the rest.
        /// </summary>
        private void ListViewHeader_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            GridView gridView = ui_lsvList.View as GridView;
            ContextMenu contexutMenu = sender as ContextMenu;
            GridViewColumnHeader Header = contexutMenu.PlacementTarget as GridViewColumnHeader;

            currentHederindex = 0;

            foreach (SortableGridViewColumn tempColumn in gridView.Columns)
            {
                if (Header.Column == null)
                {
                    currentHederindex = 0;
                    break;
                }

                if (tempColumn.Header != null && Header.Column.Header != null)
                {
                    if (Header.Column.Header.ToString() != tempColumn.Header.ToString())
                    {
                        currentHederindex++;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    currentHederindex++;
                }
            }

            if (gridView == null || contexutMenu == null)
            {
                return;
            }


            bool isExisting = false;
            for (int i = 0; i < contexutMenu.Items.Count; i++)
            {
                MenuItem menut = contexutMenu.Items[i] as MenuItem;
                if (menut == null)
                {
                    continue;
                }

                isExisting = false;
                foreach (SortableGridViewColumn tempColumn in gridView.Columns)
                {
                    if (tempColumn.Header != null && !string.IsNullOrEmpty(tempColumn.Header.ToString()) && menut.Header.ToString().Equals(tempColumn.Header.ToString()))
                    {
                        isExisting = true;
                        break;
                    }
                }
                menut.IsChecked = isExisting;
            }
        }

        /// <summary>
        /// Resets the width of each visible column to a fixed default chosen by its header text;
        /// columns whose text is in none of the branches keep their width. A header-less column
        /// whose template's second DockPanel child reads the title text gets its current
        /// ActualWidth as a fixed width. LoadContent builds a new copy of the template only to read
        /// that text.
        /// </summary>
        private void ui_autorow(object sender, RoutedEventArgs e)
        {
            GridView gridView = ui_lsvList.View as GridView;
            foreach (GridViewColumn gvc in gridView.Columns)
            {
                if (gvc.Header == null)
                {
                    DataTemplate dotp = gvc.HeaderTemplate;
                    if (dotp != null)
                    {
                        DockPanel dp = dotp.LoadContent() as DockPanel;

                        if (dp != null && dp.Children.Count > 1)
                        {
                            TextBlock tb = dp.Children[1] as TextBlock;

                            if (tb != null && tb.Text.Equals(Res.MNU_Title))
                            {
                                gvc.Width = gvc.ActualWidth;
                            }
                        }
                    }
                }
                else if(!string.IsNullOrEmpty(gvc.Header.ToString()))
                {
                    if (gvc.Header.ToString() == Res.MNU_Title)
                    {
                        gvc.Width = 283;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_DiscInfoMusicArtist)
                    {
                        gvc.Width = 175;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_DiscComposer)
                    {
                        gvc.Width = 175;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_Album)
                    {
                        gvc.Width = 175;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_AlbumArtist)
                    {
                        gvc.Width = 120;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_DiscInfoDiscNum)
                    {
                        gvc.Width = 70;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_DiscInfoTrackNum)
                    {
                        gvc.Width = 70;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_Year)
                    {
                        gvc.Width = 90;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_Preference)
                    {
                        gvc.Width = 90;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_Score)
                    {
                        gvc.Width = 141;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_LastPlayDate)
                    {
                        gvc.Width = 100;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_AddedDate)
                    {
                        gvc.Width = 100;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_RevisionDate)
                    {
                        gvc.Width = 100;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_PlayingTime)
                    {
                        gvc.Width = 72;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_PlayCount)
                    {
                        gvc.Width = 100;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_Genre)
                    {
                        gvc.Width = 87;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_FileSize)
                    {
                        gvc.Width = 70;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_FileFormat)
                    {
                        gvc.Width = 80;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_DiscInfoEequalizer)
                    {
                        gvc.Width = 150;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_DiscOptBitrate)
                    {
                        gvc.Width = 100;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_Routee)
                    {
                        gvc.Width = 170;
                    }
                    else if (gvc.Header.ToString() == Res.MNU_Lyrics)
                    {
                        gvc.Width = 63;
                    }
                }
            }
        }

        /// <summary>
        /// Restores the default column set, order and widths. Widths are reset first by ui_autorow,
        /// then both settings lists are emptied and the default names written again. Visible
        /// columns outside the default list move to columnList and leave the grid; hidden columns
        /// in the default list are appended back and removed from columnList. The grid is then
        /// reordered by the same keys as in InitMusicListView, and the emptied width list is
        /// refilled from the new widths.
        /// </summary>
        private void ui_InitializeColumn(object sender, RoutedEventArgs e)
        {
            //Call UI_autorow
            ui_autorow(new object(), new RoutedEventArgs());

            //Call InitializeColumn
            Properties.Settings.Default.MusicColumnHeaderSize.Clear();
            Properties.Settings.Default.MusicColumnHeader.Clear();

            Properties.Settings.Default.MusicColumnHeader = new ArrayList();
            Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_Title");
            Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_PlayingTime");
            if (this.IsLyricsServiceAvailable)
            {
                Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_Lyrics");
            }
            Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_DiscInfoMusicArtist");
            Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_Album");
            Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_Genre");
            Properties.Settings.Default.MusicColumnHeader.Add("Res.MNU_Preference");

            var headerList = GetHeaders();
            Dictionary<int, object> columnDictionary = new Dictionary<int, object>();

            int emptyHeaderCount = 0;

            foreach (SortableGridViewColumn gvc in view.Columns)
            {
                bool isAdd = false;
                if (gvc.Header != null)
                {
                    string headerInfo = gvc.Header.ToString();

                    foreach (Object obj in headerList)
                    {
                        if (headerInfo.Equals(obj.ToString()))
                        {
                            isAdd = true;
                            break;
                        }
                    }
                    if (isAdd == false)
                    {
                        columnList.Add(gvc);
                    }
                }
            }

            foreach (SortableGridViewColumn gvc in columnList)
            {
                view.Columns.Remove(gvc);
                string name = gvc.Header.ToString();

                foreach (Object obj in headerList)
                {
                    // A string compared with an object element through string.Equals, which
                    // matches only another string with the same characters.
                    if (name.Equals(obj))
                    {
                        view.Columns.Add(gvc);
                    }
                }
            }
            columnList.RemoveAll(gvc => view.Columns.Contains(gvc));

            foreach (SortableGridViewColumn gvc in view.Columns)
            {

                if (gvc.Header == null)
                {
                    int index = view.Columns.IndexOf(gvc);
                    columnDictionary.Add(index, gvc);
                    emptyHeaderCount++;

                }
                else
                {
                    // Assumes HeaderInfo equals the localized header text; a column whose
                    // HeaderInfo is not in headerList gets index -1, so its key becomes
                    // emptyHeaderCount - 1 and may collide with another column.
                    int headerIndex = headerList.IndexOf(gvc.HeaderInfo);
                    columnDictionary.Add(headerIndex + emptyHeaderCount, gvc);
                }
            }

            view.Columns.Clear();
            foreach (var pair in columnDictionary.OrderBy(p => p.Key))
            {
                view.Columns.Add(pair.Value as SortableGridViewColumn);
            }

            if (Properties.Settings.Default.MusicColumnHeaderSize.Count == 0)
            {
                foreach (var obj in view.Columns)
                {
                    if (obj.Header != null)
                    {
                        Properties.Settings.Default.MusicColumnHeaderSize.Add(obj.Width);
                    }
                }
            }
        }

        /// <summary>
        /// The ctm_MusicManager menu comes from resources, not from this control's visual tree, so
        /// it does not inherit DataContext; it is handed the new view model here so its bindings
        /// resolve.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ContextMenu menu = FindResource("ctm_MusicManager") as ContextMenu;
            if (menu != null)
            {
                menu.DataContext = e.NewValue;
            }
        }

        /// <summary>
        /// A pane width of exactly 0 means closed and opens it; any other width closes it.
        /// </summary>
        private void OnToggleButtonClick(object sender, RoutedEventArgs e)
        {
            ToggleButton toggleBtn = sender as ToggleButton;
            if (toggleBtn == null)
            {
                return;
            }

            if (pnlRichInfo.Width.Value == 0)
            {
                ShowDetailedView(true);
            }
            else
            {
                ShowDetailedView(false);
            }
        }

        /// <summary>
        /// Opening is ignored unless the pane's width is 0. Closing is ignored when the width is
        /// below savedLength, for example mid-animation. Any request is dropped while the worker is
        /// busy. When opening, an Auto savedLength becomes 240 and the animation runs from the
        /// current width to it. When closing, MinWidth drops to 0 so the width can shrink fully,
        /// the current width is saved, and the animation runs to 0. Example: closing at 300 saves
        /// 300, so the next opening animates from 0 back to 300.
        /// </summary>
        private void ShowDetailedView(bool isNotCurrentlyShowingRichInfo)
        {
            if (bgwAnimation == null)
            {
                bgwAnimation = new BackgroundWorker();

                InitializeBackgroundWorker();
            }

            // 펼치기
            if (isNotCurrentlyShowingRichInfo)
            {
                if (pnlRichInfo.Width.Value != 0)
                {
                    return;
                }
            }
            // 닫기
            else
            {
                if (pnlRichInfo.Width.Value < savedLength.Value)
                {
                    return;
                }
            }

            if (bgwAnimation.IsBusy)
            {
                return;
            }

            isNotShowingRichInfo = isNotCurrentlyShowingRichInfo;

            if (gla == null)
            {
                gla = new ColumnDefinitionAnimation();

                gla.Completed += new EventHandler(gla_Completed);
            }

            if (isNotCurrentlyShowingRichInfo)
            {
                if (savedLength.IsAuto)
                {
                    savedLength = new GridLength(240);
                }

                double rightSectionWidth = pnlRichInfo.ActualWidth;

                gla.From = new GridLength(rightSectionWidth);
                gla.To = savedLength;
            }
            else
            {
                pnlRichInfo.MinWidth = 0;
                double rightSectionWidth = pnlRichInfo.ActualWidth;

                savedLength = new GridLength(rightSectionWidth);

                gla.From = new GridLength(rightSectionWidth);
                gla.To = new GridLength(0);
            }

            // The animation lasts 300 ms.
            gla.Duration = new TimeSpan(0, 0, 0, 0, 300);

            // DoWork runs on a pool thread and only queues UI work, so the animation starts about
            // 200 ms later on the UI thread.
            bgwAnimation.RunWorkerAsync();
        }

        /// <summary>
        /// Called once, right after the worker is created, so each handler is attached a single
        /// time.
        /// </summary>
        private void InitializeBackgroundWorker()
        {
            bgwAnimation.DoWork += new DoWorkEventHandler(OnBgwShowRichInfoDoWork);
            bgwAnimation.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnBgwShowRichInfoRunWorkerCompleted);
        }

        /// <summary>
        /// The 200 ms sleep delays the start. UI objects cannot be touched from this thread, so
        /// both steps are queued with BeginInvoke: the pane is marked not completed, then column 1
        /// of the contents grid starts gla. SnapshotAndReplace takes over from any animation still
        /// running on that column.
        /// </summary>
        private void OnBgwShowRichInfoDoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(200);

            this.pnlRichInfo.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.pnlRichInfo.IsAnimationCompleted = false;
            }));

            this.ui_gdContentsArea.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.ui_gdContentsArea.ColumnDefinitions[1].BeginAnimation(ColumnDefinition.WidthProperty, gla, HandoffBehavior.SnapshotAndReplace);
            }));
        }

        private void OnBgwShowRichInfoRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// The final width is first set as a local value: the saved width with MinWidth 160 after
        /// opening, and 0 with MinWidth 0 after closing. Passing null to BeginAnimation then
        /// removes the animation, which would otherwise keep holding its last value over the local
        /// one.
        /// </summary>
        private void gla_Completed(object sender, EventArgs e)
        {
            if (isNotShowingRichInfo)
            {
                pnlRichInfo.MinWidth = 160;
                pnlRichInfo.Width = savedLength;
            }
            else
            {
                pnlRichInfo.MinWidth = 0;
                pnlRichInfo.Width = new GridLength(0);
            }

            this.ui_gdContentsArea.ColumnDefinitions[1].BeginAnimation(ColumnDefinition.WidthProperty, null);

            this.pnlRichInfo.IsAnimationCompleted = true;

            // IsAnimationCompleted ran the view model's command; the pane's width goes back under
            // RichInfoViewWidth.
            VM.RichInfoViewWidth = pnlRichInfo.Width.Value;
            // SetBinding replaces the local width set above with a binding to RichInfoViewWidth,
            // whose value was just written from that width.
            pnlRichInfo.SetBinding(ColumnDefinition.WidthProperty, new Binding("RichInfoViewWidth"));
        }

        /// <summary>
        /// Shows the play image when the value is above 135. It then snaps values near the middle:
        /// middle = (Minimum + Maximum) / 2 and the range is 8% of middle. Example: Minimum 0 and
        /// Maximum 200 give middle 100 and range 8, so a value strictly between 92 and 108 becomes
        /// 100. That assignment raises this handler again with 100, which is inside the range and
        /// equal to the current value, so it stops there.
        /// </summary>
        private void ui_scale_slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue > 135)
            {
                PlayButtonImageVisibility = Visibility.Visible;
            }
            else
            {
                PlayButtonImageVisibility = Visibility.Collapsed;
            }

            double middle = 0, snapRange = 0;
            Slider slider = e.Source as Slider;
            if (slider != null)
            {
                middle = (slider.Minimum + slider.Maximum) / 2;

                snapRange = middle * 0.08;

                if (e.NewValue < (middle + snapRange) && e.NewValue > (middle - snapRange))
                {
                    slider.Value = middle;
                }
            }
        }

        /// <summary>
        /// While either toggle is checked, the list is told a different context menu is showing;
        /// unchecking clears both flags. The previous button is tracked only while its menu has
        /// items: clicking another button unchecks the old one and makes the clicked one the
        /// previous button, while clicking the same button forces it to stay checked. The first
        /// click only records the button. The Tag "Genre" picks the genre command, and any other
        /// Tag picks the equalizer command.
        /// </summary>
        private void OnGenreAndEqualizerToggleButtonClick(object sender, RoutedEventArgs e)
        {
            var clickedToggleBtn = sender as ToggleButton;
            if (clickedToggleBtn == null)
            {
                return;
            }

            if (clickedToggleBtn.IsChecked == true)
            {
                ui_lsvList.IsShowingOtherContextMenu = true;
                ui_lsvList.IsShowingContextMenu = true;
            }
            else
            {
                ui_lsvList.IsShowingOtherContextMenu = false;
                ui_lsvList.IsShowingContextMenu = false;
            }

            if (previousToggleBtn != null && previousToggleBtn.ContextMenu != null && previousToggleBtn.ContextMenu.Items != null &&
                previousToggleBtn.ContextMenu.Items.Count > 0)
            {
                if (previousToggleBtn != clickedToggleBtn)
                {
                    if (previousToggleBtn.IsChecked == true)
                    {
                        previousToggleBtn.IsChecked = false;
                    }
                    previousToggleBtn = clickedToggleBtn;
                }
                else
                {
                    if (clickedToggleBtn.IsChecked != true)
                    {
                        clickedToggleBtn.IsChecked = true;
                    }
                }
            }

            if (previousToggleBtn == null)
            {
                previousToggleBtn = clickedToggleBtn;
            }

            // The view model fills the button's menu with the genres or equalizer presets.
            if ("Genre".Equals(clickedToggleBtn.Tag))
            {
                VM.GenreToggleButtonClickedCommand.Execute(e);
            }
            else
            {
                VM.EqualizerToggleButtonClickedCommand.Execute(e);
            }
        }

        /// <summary>
        /// Last genre or equalizer toggle clicked; OnGenreAndEqualizerToggleButtonClick uses it to
        /// uncheck the other toggle when a new one is clicked.
        /// </summary>
        private ToggleButton previousToggleBtn;

        // The view model's menu unchecks the button when it closes; the list's own menu and drag work again.
        private void OnGenreAndEqualizerToggleButtonUnchecked(object sender, RoutedEventArgs e)
        {
            ui_lsvList.IsShowingOtherContextMenu = false;
            ui_lsvList.IsShowingContextMenu = false;
        }

        /// <summary>
        /// A right-click on a toggle closes the toggle's own menu and opens the menu of the
        /// enclosing MultiDragListView instead, but only when that menu has items.
        /// </summary>
        private void OnGenreAndEqualizerToggleButtonPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ToggleButton toggBtn = sender as ToggleButton;
            if (toggBtn != null && toggBtn.ContextMenu != null)
            {
                toggBtn.ContextMenu.IsOpen = false;
            }

            MultiDragListView mView = VisualTreeSearch.FindByParentType(toggBtn, typeof(MultiDragListView)) as MultiDragListView;
            if (mView != null && mView.ContextMenu != null && mView.ContextMenu.Items != null && mView.ContextMenu.Items.Count > 0)
            {
                mView.ContextMenu.IsOpen = true;
            }
        }

        private void OnGridSplitterDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The width the user dragged to becomes the next opening width and the threshold that
            // ShowDetailedView checks before closing.
            savedLength = new GridLength(pnlRichInfo.ActualWidth);
            VM.RichInfoViewDragCompletedCommand.Execute(e);
        }

        /// <summary>
        /// Stores a sort change from the list in the slot that SortupdateBack and ChangeListType
        /// read for the current mode, then refreshes the playlist. Changes with an empty SortName
        /// are ignored. Any mode other than List, Thumbnail included, stores by MusicGroupType.
        /// </summary>
        private void ui_lsvList_SortChangedEvent(object sender, SortMember e)
        {
            if (e.SortName.Length <= 0)
            {
                return;
            }
            if (MusicListView == MusicListView.List)
            {
                this.ListSortType = e;
            }
            else
            {
                if (MusicGroupType == MusicGroupType.Album)
                {
                    this.AlbumSortType = e;
                }
                else if (MusicGroupType == MusicGroupType.Genre)
                {
                    this.GenreSortype = e;
                }
                else if (MusicGroupType == MusicGroupType.Artist)
                {
                    this.ArtistSorttype = e;
                }
                else
                {
                    this.ListSortType = e;
                }
            }
            VM.RefreshPlayList();
        }

        /// <summary>
        /// Shows the slider only when the free width is strictly greater than the threshold. At
        /// exactly the threshold it is collapsed here, while the Loaded check leaves it as it was.
        /// </summary>
        private void ui_brdTabArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SavebrdTabAreaWidth = ui_brdTabArea.ActualWidth;

            SaveTabAreardbGridWidth = ui_TabAreardbGrid.ActualWidth;

            EmptyArea = SavebrdTabAreaWidth - SaveTabAreardbGridWidth;

            if (EmptyArea > Savescale_sliderWidth)
            {
                this.ui_scale_sliderGrid.Visibility = Visibility.Visible;
            }
            else
            {
                this.ui_scale_sliderGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Uses a 4-unit tolerance: the grid stays visible at widths from the threshold minus 4
        /// upward and is collapsed below that.
        /// </summary>
        private void ui_scale_sliderGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ui_scale_sliderGrid.ActualWidth >= (Savescale_sliderWidth - 4))
            {
                this.ui_scale_sliderGrid.Visibility = Visibility.Visible;
            }
            else
            {
                this.ui_scale_sliderGrid.Visibility = Visibility.Collapsed;
            }
        }
    }
}
