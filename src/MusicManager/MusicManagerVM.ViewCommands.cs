/*
 * Command handlers for the music view model. Most commands here are RelayCommands created on first
 * access, and their execute methods take event args or plain values from the view. They write
 * genre, equalizer and mood values back into DataRowView rows through SetDataRowValue, and they
 * narrow ItemsTable to the music groups picked in the thumbnail view. They also step between
 * groups, play or pause a whole group from its toggle, and size, open or close the info column
 * from GridSplitter drags and animations. ShowDuplicated switches ItemsTable between the duplicate
 * table and the full contents table and reports each outcome through EndBatTest when a BatActionID
 * is set. Much of the code shares ItemsTable.DefaultView.RowFilter, SelectedItem and the
 * MusicGroupSelected* properties, so changing one handler can affect another.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using Kies.MVVM;
using Kies.Interface.Framework;
using Kies.Interface.Multimedia;
using Kies.Interface.Multimedia.MediaPlay;
using Kies.Interface.Database;
using Kies.Interface.Device;
using Kies.Interface.MainUI;
using Kies.Interface.Util;
using Kies.Interface.StoreService;
using Kies.UI.Controls;

using Kies.Plugin.ContentsManagerLib;

using GongSolutions.Wpf.DragDrop;
using System.Windows.Data;

namespace Kies.Plugin.MusicManager
{
    public partial class MusicManagerVM : ContentsManagerBaseVM, IRichInfoArea
    {
        /// <summary>
        /// Closing the shared genre/equalizer menu unchecks the ToggleButton it was placed on and
        /// empties its items. It then unhooks this handler, so the handler must be attached again
        /// each time the menu is opened. Nothing is cleared or detached when the placement target
        /// is not a ToggleButton.
        /// </summary>
        private void OnGenreAndEqualizerContextMenuClosed(object sender, RoutedEventArgs e)
        {
            ContextMenu cm = sender as ContextMenu;
            if (cm != null && cm.PlacementTarget != null)
            {
                ToggleButton toggle = cm.PlacementTarget as ToggleButton;
                if (toggle != null)
                {
                    if (toggle.IsChecked == true)
                    {
                        toggle.IsChecked = false;
                    }

                    cm.Items.Clear();
                    cm.Closed -= OnGenreAndEqualizerContextMenuClosed;
                }
            }
        }

        /// <summary>
        /// Each command property here builds its RelayCommand once, caches it in a backing field
        /// and returns that same instance afterwards. The can-execute lambda always returns true.
        /// </summary>
        public ICommand GenreContextMenuItemSelectedCommand
        {
            get
            {
                if (_genreContextMenuItemSelectedCommand == null)
                    _genreContextMenuItemSelectedCommand = new RelayCommand(GenreContextMenuItemSelectedCommand_Execute,
                                                                   (object param) => { return true; });
                return _genreContextMenuItemSelectedCommand;
            }
        }
        /// <summary>
        /// The parameter is the picked genre name. Nothing happens without a target row, when the
        /// parameter is not a non-empty string, or when it equals the current genre. A null or
        /// empty stored genre is treated as "" for the comparison.
        /// </summary>
        public void GenreContextMenuItemSelectedCommand_Execute(object sender)
        {
            if (GenreAndEqualizerTargetItem != null && !String.IsNullOrEmpty(sender as string))
            {
                String prevGenre = GenreAndEqualizerTargetItem["Genre"] as String;

                if (String.IsNullOrEmpty(prevGenre))
                    prevGenre = String.Empty;

                if (!prevGenre.Equals(sender as string))
                {
                    // Must run before the Genre write, because it compares the row's old genre
                    // with the new one. After the write the two would match and Mood would stay as
                    // it was.
                    ResetMoodFlagIfNeeded(GenreAndEqualizerTargetItem, (string)sender);
                    SetDataRowValue(GenreAndEqualizerTargetItem, "Genre", (string)sender);
                }
            }

            return;
        }

        /// <summary>
        /// A new genre clears the song's mood value, so mood analysis runs on it again.
        /// </summary>
        public void ResetMoodFlagIfNeeded(DataRowView row, string newGenre)
        {
            // For example, a stored "Rock" with newGenre "Jazz" sets Mood to 0, and so does a null
            // genre. A stored "Jazz" with "Jazz" leaves Mood unchanged.
            if (row["Genre"] as string != newGenre)
            {
                SetDataRowValue(row, "Mood", 0);
            }
        }

        public ICommand EqualizerContextMenuItemSelectedCommand
        {
            get
            {
                if (_equalizerContextMenuItemSelectedCommand == null)
                    _equalizerContextMenuItemSelectedCommand = new RelayCommand(EqualizerContextMenuItemSelectedCommandd_Execute,
                                                                   (object param) => { return true; });
                return _equalizerContextMenuItemSelectedCommand;
            }
        }
        /// <summary>
        /// The parameter must be a boxed int equalizer index. The stored Equalizer value is parsed
        /// from its text, so a non-numeric value makes int.Parse throw.
        /// </summary>
        public void EqualizerContextMenuItemSelectedCommandd_Execute(object sender)
        {
            if (GenreAndEqualizerTargetItem != null && sender is int)
            {
                int equalizer = int.Parse(GenreAndEqualizerTargetItem["Equalizer"].ToString());
                // A negative stored index blocks any change. For example, stored 2 and parameter 5
                // writes 5, while stored -1 returns without writing.
                if (equalizer < 0)
                    return;

                int newEqualizerIndex = (int)sender;
                if (equalizer != newEqualizerIndex)
                {
                    if (newEqualizerIndex < 0)
                        return;

                    SetDataRowValue(GenreAndEqualizerTargetItem, "Equalizer", newEqualizerIndex);
                }
            }

            return;
        }

        public ICommand GenreSelectionCheangedCommand
        {
            get
            {
                if (_GenreSelectionCheangedCommand == null)
                    _GenreSelectionCheangedCommand = new RelayCommand(GenreSelectionCheangedCommand_Execute,
                                                                 (object param) => { return true; });
                return _GenreSelectionCheangedCommand;
            }
        }
        /// <summary>
        /// The parameter is the SelectionChangedEventArgs of a ComboBox whose DataContext is the
        /// song row. The first added item's text becomes that row's Genre.
        /// </summary>
        public void GenreSelectionCheangedCommand_Execute(object sender)
        {
            SelectionChangedEventArgs e = sender as SelectionChangedEventArgs;
            // A change that only removes items, with AddedItems empty, is ignored.
            if (e == null || e.AddedItems.Count <= 0)
                return;

            ComboBox cb = e.OriginalSource as ComboBox;
            if (cb == null) return;

            DataRowView drv = cb.DataContext as DataRowView;
            if (drv == null) return;

            SetDataRowValue(drv, "Genre", e.AddedItems[0].ToString());
        }

        public ICommand GenreEditCheangedCommand
        {
            get
            {
                if (_GenreEditCheangedCommand == null)
                    _GenreEditCheangedCommand = new RelayCommand(GenreEditCheangedCommand_Execute,
                                                                 (object param) => { return true; });
                return _GenreEditCheangedCommand;
            }
        }
        /// <summary>
        /// The parameter comes from an EditableTextBlock bound to a song row. Events whose text is
        /// unchanged are ignored.
        /// </summary>
        public void GenreEditCheangedCommand_Execute(object sender)
        {
            EditableTextChangedEventArgs e = sender as EditableTextChangedEventArgs;
            if (e == null || e.OldValue.ToString().Equals(e.NewValue.ToString()))
                return;

            EditableTextBlock ctb = e.OriginalSource as EditableTextBlock;
            if (ctb == null) return;

            DataRowView drv = ctb.DataContext as DataRowView;
            if (drv == null) return;

            // Empty or whitespace-only input, such as "   ", is rejected. The control's text is
            // put back to the old value and the row is not written.
            if (String.IsNullOrEmpty(e.NewValue) || String.IsNullOrEmpty(e.NewValue.Trim()))
            {
                ctb.Text = e.OldValue;
                return;
            }

            SetDataRowValue(drv, "Genre", e.NewValue);
        }

        public ICommand EqualizerSelectionCheangedCommand
        {
            get
            {
                if (_EqualizerSelectionCheangedCommand == null)
                    _EqualizerSelectionCheangedCommand = new RelayCommand(EqualizerSelectionCheangedCommand_Execute,
                                                                 (object param) => { return true; });
                return _EqualizerSelectionCheangedCommand;
            }
        }
        /// <summary>
        /// The selected display name is mapped to its position in MetadataManager.EqualizerList.
        /// That int index, not the name, is stored in Equalizer, which matches what the
        /// context-menu path stores.
        /// </summary>
        public void EqualizerSelectionCheangedCommand_Execute(object sender)
        {
            SelectionChangedEventArgs scea = sender as SelectionChangedEventArgs;
            if (scea == null || scea.AddedItems.Count <= 0)
                return;

            ComboBox combo = scea.OriginalSource as ComboBox;
            if (combo == null)
                return;

            DataRowView drv = combo.DataContext as DataRowView;
            if (drv == null)
                return;

            // Names are matched by exact string equality. A name missing from the list gives -1,
            // and the row is then left alone.
            int index = Plugin.PluginHost.MetadataManager.EqualizerList.FindIndex((findEq) => { return findEq == scea.AddedItems[0].ToString(); });
            if (index < 0)
                return;

            SetDataRowValue(drv, "Equalizer", index);
        }

        public ICommand ComboBox_SelectionChanged
        {
            get
            {
                if (_ComboBox_SelectionChanged == null)
                    _ComboBox_SelectionChanged = new RelayCommand(ComboBox_SelectionChanged_Execute, (object param) => { return true; });
                return _ComboBox_SelectionChanged;
            }
        }
        /// <summary>
        /// The parameter must be a boxed int index; anything else is ignored. The index is written
        /// to the current SelectedItem, addressed through its FilePath value rather than through
        /// the row view.
        /// </summary>
        public void ComboBox_SelectionChanged_Execute(object sender)
        {
            if (sender is int)
            {
                int index = (int)sender;
                if (SelectedItem != null && SelectedItem is DataRowView)
                {
                    DataRowView drv = SelectedItem as DataRowView;
                    if (drv != null)
                    {
                        SetDataRowValue(drv.Row.Field<String>("FilePath"), "Equalizer", index);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the song selection after the group selection changes. Nothing happens without
        /// grouping, in list mode, while the group table is changing, or when ItemsTable is null.
        /// </summary>
        public void OnThumbnailViewItemsSelectionChanged()
        {
            if (MusicGroupType == MusicGroupType.None || MusicListView == MusicListView.List || IsGroupTableChanging)
                return;

            if (ItemsTable == null)
                return;

            // 검색 상태로 판단.
            if (ListViewVisibility == Visibility.Visible
                && !String.IsNullOrEmpty(SearchText)
                && MusicListView == MusicListView.Thumbnail)
            {
                // The list view is showing search results while thumbnail mode is active, so the
                // thumbnail layout is restored before selecting songs.
                ListViewVisibility = Visibility.Collapsed;
                ThumbnailViewVisibility = Visibility.Visible;
                IsThumbnailViewSelected = true;
            }

            if (MusicGroupSelectedItems != null)
            {

                // The name of the MusicGroupType member is used as an ItemsTable column name. For
                // example, member name X and group "Best Of" give the filter X='Best Of', with the
                // group name passed through MakeArgumentForEqualStatement first.
                String groupType = Enum.GetName(typeof(MusicGroupType), MusicGroupType);
                if (IsThumbnailViewSelected)
                {
                    // Runs before the current RowFilter is read, so whatever filter it leaves on
                    // DefaultView is ANDed into every group filter below.
                    OnSearchTextChanged();

                    String filter = ItemsTable.DefaultView.RowFilter;
                    List<object> selectedMusics = new List<object>();
                    bool bExistFilePath = false;
                    // The path of the current song is captured before the loop, because the loop
                    // may reassign SelectedItem.
                    String filePath = GetFilePath(SelectedItem as DataRowView);
                    foreach (DataRowView musicGroupDrv in MusicGroupSelectedItems)
                    {
                        // Only Unchanged and Modified group rows are used, so Added, Deleted and
                        // Detached ones are skipped. Modified rows have their changes accepted
                        // before their GroupName is read.
                        if (musicGroupDrv.Row.RowState == DataRowState.Unchanged || musicGroupDrv.Row.RowState == DataRowState.Modified)
                        {
                            if (musicGroupDrv.Row.RowState == DataRowState.Modified)
                                musicGroupDrv.Row.AcceptChanges();

                            String groupName = Plugin.PluginHost.CoreDBManager.MakeArgumentForEqualStatement(musicGroupDrv.Row.Field<String>("GroupName"));
                            String groupFilter = groupType + "='" + groupName + "'";
                            if (!String.IsNullOrEmpty(filter))
                            {
                                groupFilter = filter + " AND " + groupFilter;
                            }

                            if ( ItemsTable == null )
                                return;

                            // Filters a separate DataView so that DefaultView keeps its own filter
                            // while the group's songs are collected.
                            DataView dv = ItemsTable.AsDataView();
                            dv.RowFilter = groupFilter;
                            // Songs from all selected groups are collected into one list, in group
                            // order.
                            foreach (DataRowView drv in dv)
                            {
                                // 삭제된 row는 제외
                                if (drv.Row.RowState != DataRowState.Deleted
                                    && drv.Row.RowState != DataRowState.Detached)
                                {
                                    selectedMusics.Add(drv);
                                    if (bExistFilePath == false)
                                    {
                                        // Only the first row whose FilePath equals the previous
                                        // selection becomes SelectedItem. After that the flag
                                        // skips further comparisons.
                                        if (drv["FilePath"].ToString() == filePath)
                                        {
                                            bExistFilePath = true;
                                            SelectedItem = drv;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Writes the filter captured after OnSearchTextChanged back to DefaultView.
                    ItemsTable.DefaultView.RowFilter = filter;

                    SelectedItems = selectedMusics;

                    // For example, if three songs are collected and the previous path is among
                    // them, the selection stays on it. If the path is not among them, the first
                    // song is selected, and with no songs the selection becomes null.
                    if (SelectedItems.Count > 0 && bExistFilePath == false)
                    {
                        SelectedItem = SelectedItems[0];
                    }
                    else if (SelectedItems.Count == 0)
                    {
                        SelectedItem = null;
                    }
                    // The status bar text and the info area are then refreshed for the new
                    // selection.
                    Plugin.StatusBarMessage = GetRefreshedContentInfo(SelectedItems);

                    RequestRichInfo();
                }
                else
                {
                    //단지 길이가 1인 가정하에 만든 코드다 다른 뷰에서도 이렇게 되도록 한다
                    if (MusicGroupSelectedItem != null)
                    {
                        // This branch uses only the single MusicGroupSelectedItem and filters
                        // DefaultView directly, replacing any filter it held.
                        DataRowView drv = MusicGroupSelectedItem as DataRowView;
                        if (drv != null)
                        {
                            if (drv.Row.RowState != DataRowState.Deleted
                                && drv.Row.RowState != DataRowState.Detached)
                            {
                                String groupName = Plugin.PluginHost.CoreDBManager.MakeArgumentForEqualStatement(drv.Row.Field<String>("GroupName"));
                                String groupFilter = groupType + "='" + groupName + "'";
                                ItemsTable.DefaultView.RowFilter = groupFilter;
                                if (!String.IsNullOrEmpty(SearchText))
                                {
                                    // The search text is matched anywhere in Title, Album, Artist
                                    // or Genre. For example, "rock" adds " AND (Title LIKE
                                    // '%rock%' OR Album LIKE '%rock%' OR ...)", with the text
                                    // escaped first.
                                    ItemsTable.DefaultView.RowFilter += String.Format(" AND (Title LIKE '%{0}%' OR Album LIKE '%{0}%' OR Artist LIKE '%{0}%' OR Genre LIKE '%{0}%')", EscapeRowFilterLikeValue(SearchText));
                                }

                                // The first visible song is selected only when nothing is selected
                                // yet.
                                if (ItemsTable.DefaultView.Count > 0 && SelectedIndex < 0)
                                {
                                    SelectedIndex = 0;
                                }
                            }
                        }
                    }
                }
            }

            // Both flags are re-evaluated on every path that gets past the early returns, so bound
            // menu state follows the new selection.
            IsExistDeleteTargetItems = this.DeleteCommand_CanExecute(null);
            IsExistTransferDeviceTargetItems = this.TransferToDeviceMenuMouseDownCommand_CanExecute(null);
        }

        /// <summary>
        /// Escapes text for a DataView LIKE pattern. The wildcard and bracket characters *, %, [
        /// and ] are wrapped in brackets so they match literally, and an apostrophe is doubled so
        /// it cannot end the quoted literal. For example, 50% O'Neil becomes 50[%] O''Neil.
        /// </summary>
        private static String EscapeRowFilterLikeValue(String value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        public ICommand ThumbnailViewDoubleClickCommand
        {
            get
            {
                if (_ThumbnailViewDoubleClickCommand == null)
                    _ThumbnailViewDoubleClickCommand = new RelayCommand(ThumbnailViewDoubleClickCommand_Execute,
                                                             (canexecute) => { return true; });
                return _ThumbnailViewDoubleClickCommand;
            }
        }
        /// <summary>
        /// Reacts only while the left button is pressed, and only on an element whose DataContext
        /// is a row, with a group selected. It opens the Detail list, and it hands the player this
        /// view's playlist only when nothing is playing, so current playback is kept.
        /// </summary>
        public void ThumbnailViewDoubleClickCommand_Execute(object sender)
        {
            MouseButtonEventArgs mbea = sender as MouseButtonEventArgs;
            if (mbea != null && mbea.LeftButton == MouseButtonState.Pressed)
            {
                FrameworkElement fe = mbea.Device.Target as FrameworkElement;
                if (fe != null)
                {
                    DataRowView drv = fe.DataContext as DataRowView;
                    if (drv != null && MusicGroupSelectedItem != null)
                    {
                        // 리스트뷰를 바로 가져와 보여줌
                        MusicListView = MusicListView.Detail;

                        // 이미 재생목록이 세팅되어 있다면 다시 세팅하지 않는다.
                        if (Player.IsPlaying == false)
                            Player.PlayListProvider = PlayListProvider;
                    }
                }
            }
        }

        public ICommand MusicGroupHomeCommand
        {
            get
            {
                if (_MusicGroupHomeCommand == null)
                    _MusicGroupHomeCommand =
                            new RelayCommand((execute) => { MusicGroupHomeCommand_Execute(); },
                                             (canexecute) => { return true; });

                return _MusicGroupHomeCommand;
            }
        }
        /// <summary>
        /// Goes back to the group thumbnail grid by setting both the selection flag and the view
        /// mode.
        /// </summary>
        public void MusicGroupHomeCommand_Execute()
        {
            IsThumbnailViewSelected = true;
            MusicListView = MusicListView.Thumbnail;
        }

        public ICommand MusicGroupPreviousCommand
        {
            get
            {
                if (_MusicGroupPreviousCommand == null)
                    _MusicGroupPreviousCommand =
                            new RelayCommand((execute) => { MusicGroupPreviousCommand_Execute(); },
                                             (canexecute) => { return MusicGroupPrevCommand_CanExecute(); });

                return _MusicGroupPreviousCommand;
            }
        }
        /// <summary>
        /// Disabled when no group is selected or the first group (index 0) is already selected.
        /// </summary>
        public bool MusicGroupPrevCommand_CanExecute()
        {
            if (MusicGroupSelectedItem == null || MusicGroupSelectedIndex <= 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Repeats the can-execute guards, so a direct call also stops at the first group.
        /// </summary>
        public void MusicGroupPreviousCommand_Execute()
        {
            if (MusicGroupSelectedItem == null)
                return;

            if (MusicGroupSelectedIndex == 0)
                return;
            
            --MusicGroupSelectedIndex;
        }

        public ICommand MusicGroupNextCommand
        {
            get
            {
                if (_MusicGroupNextCommand == null)
                    _MusicGroupNextCommand =
                            new RelayCommand((execute) => { MusicGroupNextCommand_Execute(); },
                                             (canexecute) => { return MusicGroupNextCommand_CanExecute(); });

                return _MusicGroupNextCommand;
            }
        }
        public void MusicGroupNextCommand_Execute()
        {
            // 동일하지 걱정하지 않고 index만 증가
            if (MusicGroupSelectedItem == null)
                return;
            
            // Example: with 5 groups the last index is 4, so at index 4 the call returns without
            // changing anything.
            if (MusicGroupSelectedIndex >= MusicGroupTable.DefaultView.Count - 1)
                return;

            ++MusicGroupSelectedIndex;
        }
        public bool MusicGroupNextCommand_CanExecute()
        {
            // Disabled when no group is selected or the last group is already selected.
            if (MusicGroupSelectedItem == null || MusicGroupSelectedIndex >= MusicGroupTable.DefaultView.Count - 1)
                return false;
            else
                return true;
        }

        public ICommand MusicGroupPlayPauseCommand
        {
            get
            {
                if (_MusicGroupPlayPauseCommand == null)
                    _MusicGroupPlayPauseCommand =
                            new RelayCommand(MusicGroupPlayPauseCommand_Execute,
                                             (canexecute) => { return true; });

                return _MusicGroupPlayPauseCommand;
            }
        }
        /// <summary>
        /// Plays or pauses a whole group from the toggle drawn on its thumbnail. Only
        /// MouseButtonEventArgs whose Source is a ToggleButton do anything, and those args are
        /// marked handled.
        /// </summary>
        public void MusicGroupPlayPauseCommand_Execute(object sender)
        {
            ToggleButton toggle = null;

            MouseButtonEventArgs args = sender as MouseButtonEventArgs;
            if (args != null)
            {
                toggle = args.Source as ToggleButton;
                args.Handled = true;
            }

            if (toggle != null)
            {
                DataRowView drv = toggle.DataContext as DataRowView;
                if (drv == null)
                    return;

                // Selects the group and adds it to the selected groups. It then re-runs the song
                // selection so the songs shown match that group before playback.
                MusicGroupSelectedItem = drv;
                MusicGroupSelectedItems.Add(drv);	//add from direct-toggle
                OnThumbnailViewItemsSelectionChanged();

                // 첫 곡을 가져온다
                DataRowView playItem = null;

                // 이 그룹의 첫 곡을 가져온다
                String groupType = Enum.GetName(typeof(MusicGroupType), MusicGroupType);
                // Deleted and Detached rows are left before GroupName is read, because reading a
                // Deleted row's current value throws. The group selection above has already been
                // applied by this point.
                if (drv.Row.RowState == DataRowState.Deleted || drv.Row.RowState == DataRowState.Detached)
                    return;

                String groupName = Plugin.PluginHost.CoreDBManager.MakeArgumentForEqualStatement(drv.Row.Field<String>("GroupName"));
                String filter = groupType + "='" + groupName + "'";

                // The first row of a separate filtered view is the group's first song in table
                // order. A group with no songs leaves playItem null, so nothing starts playing.
                DataView dv = ItemsTable.AsDataView();
                dv.RowFilter = filter;

                // 이 그룹의 음악이 있는 경우
                if (dv.Count > 0)
                {
                    // 첫 음악부터 재생한다.
                    playItem = dv[0];
                }

                // 파일존재여부 체크딜레이
                bool bExistFilePath = false;

                // Queued at ContextIdle, so it runs only after the dispatcher has finished its
                // higher-priority pending work. That includes work queued by the selection and
                // view changes above. The closure captures playItem.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    //DRM 작업을 위해 ThreadView 일때는 리스트뷰로 변경 후 볼륨조절
                    MusicListView = MusicListView.Detail;
                    PlayListProvider.UpdatePlaylist();

                    if (Player.IsPlaying == false)
                    {
                        Player.PlayListProvider = PlayListProvider;
                    }

                    // If the view reports playback, the toggle acts as pause only. Otherwise the
                    // group's first song is loaded and started.
                    if (IsPlaying == true)
                    {
                        PauseCommand_Execute();
                    }
                    else
                    {
                        if (Player.IsPlaying == false)
                        {
                            Player.PlayListProvider = PlayListProvider;
                        }

                        // 지정된 item이 있는경우 해당 item을 선택하고 재생
                        if (Player.PlayListProvider != null && playItem != null && playItem.Row != null)
                        {
                            bExistFilePath = true;

                            PlaylistCommon pc = Player.PlayListProvider as PlaylistCommon;
                            // The song is only made current and played when the provider is a
                            // PlaylistCommon and Set accepts its path, title and thumbnail.
                            if (pc != null && pc.Set(playItem.Row.Field<String>("FilePath"), playItem.Row.Field<String>("Title"), playItem.Row.Field<String>("Thumbnail")))
                            {
                                Player.SetCurrentItem();
                                PlayCommand_Execute();

                                // IsPlaying is read from the player's state.
                            }
                        }
                    }
                }));
            }
        }

        public ICommand BeforeSearchViewCommand
        {
            get
            {
                if (_BeforeSearchViewCommand == null)
                    _BeforeSearchViewCommand = new RelayCommand((execute) => { BeforeSearchViewCommand_Execute(); },
                                                  (canexecute) => { return true; });
                return _BeforeSearchViewCommand;
            }
        }

        /// <summary>
        /// Only in thumbnail mode does this put back the layout shown before a search: search
        /// panels hidden, thumbnails and group tabs visible. It then rebuilds the group table with
        /// SetProfitMusicGroupTable.
        /// </summary>
        public void BeforeSearchViewCommand_Execute()
        {
            if (MusicListView == MusicListView.Thumbnail)
            {
                IsThumbnailViewSelected = true;
                SearchResultViewVisibility = Visibility.Collapsed;
                SearchNoResultViewVisibility = Visibility.Collapsed;
                ListViewVisibility = Visibility.Collapsed;
                ThumbnailViewVisibility = Visibility.Visible;
                GroupTabVisibility = Visibility.Visible;
                SetProfitMusicGroupTable();
            }
        }

        #region Implementation of IRichInfoArea

        public ICommand RichInfoViewDragStartedCommand
        {
            get
            {
                if (_richInfoViewDragStartedCommand == null)
                    _richInfoViewDragStartedCommand = new RelayCommand(RichInfoViewDragStartedCommand_Execute, (canexecute) => { return true; });
                return _richInfoViewDragStartedCommand;
            }
        }
        /// <summary>
        /// Stores the actual width of column 1 of the splitter's parent Grid when a drag starts.
        /// The drag-completed handler compares against this width to decide how the column snaps.
        /// </summary>
        public void RichInfoViewDragStartedCommand_Execute(object sender)
        {
            DragStartedEventArgs args = sender as DragStartedEventArgs;
            if (args != null)
            {
                GridSplitter splitter = args.Source as GridSplitter;
                if (splitter != null && splitter.Parent != null)
                {
                    Grid grid = splitter.Parent as Grid;
                    if (grid != null && grid.ColumnDefinitions.Count > 1)
                    {
                        ColumnDefinition cd = grid.ColumnDefinitions[1];
                        if (cd != null)
                            _startWidthRichInfo = cd.ActualWidth;
                    }
                }
            }
        }

        public ICommand RichInfoViewDragCompletedCommand
        {
            get
            {
                if (_RichInfoViewDragCompletedCommand == null)
                    _RichInfoViewDragCompletedCommand = new RelayCommand(RichInfoViewDragCompletedCommand_Execute, (canexecute) => { return true; });
                return _RichInfoViewDragCompletedCommand;
            }
        }
        /// <summary>
        /// Once the drag ends, the column's width is stored in RichInfoViewWidth and the column's
        /// Width is bound to that property again. The width may then snap to open or closed,
        /// listeners are notified, and the open flag is set from the final width.
        /// </summary>
        public void RichInfoViewDragCompletedCommand_Execute(object sender)
        {
            DragCompletedEventArgs args = sender as DragCompletedEventArgs;
            if (args != null)
            {
                GridSplitter splitter = args.Source as GridSplitter;
                if (splitter != null && splitter.Parent != null)
                {
                    Grid grid = splitter.Parent as Grid;
                    if (grid != null && grid.ColumnDefinitions.Count > 1)
                    {
                        ColumnDefinition cd = grid.ColumnDefinitions[1];
                        if (cd != null)
                        {
                            RichInfoViewWidth = cd.ActualWidth;
                            // binding 걸어서 _RichInfoViewWidthDefaultValue 값에 플러그인 값을 기억할 수 있도록 하기..
                            Binding b = new Binding("RichInfoViewWidth");
                            cd.SetBinding(ColumnDefinition.WidthProperty, b);

                            // Example with _richInfoMinWidth 200: the column started closed (under
                            // 5) and was dragged left 150, which is more than 100. It opens with
                            // MinWidth 200 and RichInfoViewWidth 150.
                            if (args.HorizontalChange < 0 && 
                                _startWidthRichInfo < 5 && 
                                Math.Abs(args.HorizontalChange) > _richInfoMinWidth / 2)
                            {
                                cd.MinWidth = _richInfoMinWidth;
                                RichInfoViewWidth = Math.Abs(args.HorizontalChange);
                            }
                            else if (args.HorizontalChange < 0 && _startWidthRichInfo < _richInfoMinWidth)
                            {
                                cd.MinWidth = 0;
                                RichInfoViewWidth = 0;
                            }
                            else if (args.HorizontalChange >= 0 && 
                                _startWidthRichInfo - _richInfoMinWidth + _richInfoMinWidth / 2 < args.HorizontalChange)
                            {
                                cd.MinWidth = 0;
                                RichInfoViewWidth = 0;
                            }
                            if (_richInfoAreaWidthChanged != null)
                                _richInfoAreaWidthChanged(RichInfoViewWidth);

                            // The final width is remembered as the default. A width of exactly 0
                            // marks the view closed, and any other width marks it open.
                            _RichInfoViewWidthDefaultValue = RichInfoViewWidth;

                            if (RichInfoViewWidth == 0)
                            {
                                IsRichInfoViewOpened = false;
                            }
                            else
                            {
                                IsRichInfoViewOpened = true;
                            }
                        }
                    }
                }
            }
        }

        public ICommand RichInfoToggleButtonCommand
        {
            get
            {
                if (_RichInfoToggleButtonCommand == null)
                    _RichInfoToggleButtonCommand = new RelayCommand((execute) => { RichInfoToggleButtonCommand_Execute(); },
                                                                    (canexecute) => { return true; });
                return _RichInfoToggleButtonCommand;
            }
        }
        /// <summary>
        /// Flips the open flag. The width change itself follows from whatever is bound to
        /// IsRichInfoViewOpened.
        /// </summary>
        public void RichInfoToggleButtonCommand_Execute()
        {
            IsRichInfoViewOpened = !IsRichInfoViewOpened;
        }

        public ICommand RichInfoAnimationCompletedCommand
        {
            get
            {
                if (_richInfoAnimationCompletedCommand == null)
                    _richInfoAnimationCompletedCommand = new RelayCommand(RichInfoAnimationCompletedCommand_Execute, (canexecute) => { return true; });
                return _richInfoAnimationCompletedCommand;
            }
        }
        /// <summary>
        /// The parameter is the final GridLength of the column animation. A positive length marks
        /// the view open and records a ShowSongInfo button action through CRMManager. A zero
        /// length, or any non-GridLength parameter, closes the view or leaves it as it is.
        /// </summary>
        public void RichInfoAnimationCompletedCommand_Execute(object sender)
        {
            // sender is a GridLength
            if (sender is GridLength)
            {
                GridLength gl = (GridLength)sender;
                if (gl.Value > 0)
                {
                    IsRichInfoViewOpened = true;
                    Plugin.PluginHost.CRMManager.AddAction(CRM_Category.BUTTON, PCMusicAction.ShowSongInfo);

                }
                else
                    IsRichInfoViewOpened = false;
            }
        }

        #endregion Implementation of IRichInfoArea

        public ICommand GenreMouseLeftButtonDown
        {
            get
            {
                if (_GenreMouseLeftButtonDown == null)
                    _GenreMouseLeftButtonDown = new RelayCommand(GenreMouseLeftButtonDown_Execute,
                                                                 (canexecute) => { return true; });
                return _GenreMouseLeftButtonDown;
            }
        }
        /// <summary>
        /// Keeps the last click time in _LastClickTickCount. A click less than 1000 ms after the
        /// previous one counts as the second click of a pair.
        /// </summary>
        public void GenreMouseLeftButtonDown_Execute(object sender)
        {
            int tickCount = Environment.TickCount;

            if (_LastClickTickCount > 0 && (tickCount - _LastClickTickCount) < 1000)
            {
                _ = (Visibility)sender;
            }

            _LastClickTickCount = tickCount;
        }

        public ICommand BuyMusicCommand
        {
            get
            {
                if (_buyMusicCommand == null)
                    _buyMusicCommand = new RelayCommand((param) => { BuyMusicCommand_Execute(param); }, 
                                                        (param) => { return BuyMusicCommand_CanExecuted(); } );
                return _buyMusicCommand;
            }
        }

        /// <summary>
        /// Passes the parameter unchanged to the music store plugin. The command is enabled only
        /// while StoreManager reports the music store as available.
        /// </summary>
        public void BuyMusicCommand_Execute(object sender)
        {
            Plugin.PluginHost.StoreManager.SendMessageToStorePlugin(StoreType.MUSIC, sender);
        }
        public bool BuyMusicCommand_CanExecuted()
        {
            return Plugin.PluginHost.StoreManager.IsStoreAvailable(StoreType.MUSIC);
        }

        /// <summary>
        /// Does work only when the value changes. The one exception is that a repeated value still
        /// reports BAT success when a BatActionID is set.
        /// </summary>
        public bool ShowDuplicated
        {
            get { return bShowDuplicated; }
            set
            {
                // state 변화 없이 같은 값이 들어올 경우 함수 처리하지 않음
                if (bShowDuplicated != value)
                {
                    bShowDuplicated = value;

                    // metatable에서 검색하여 테이블 리스트를 만든다.   
                    if (bShowDuplicated)
                    {
                        // Turning duplicates on leaves any selected playlist by moving to this
                        // plugin and clearing SelectedPlaylist. It then shows the table returned
                        // by GetDuplicateItemsTable.
                        bGotoPluginAtDupllicate = true;
                        if (SelectedPlaylist != null)
                        {
                            Plugin.PluginHost.PluginTree.GotoPlugin(Plugin);
                            SelectedPlaylist = null;
                        }

                        ItemsTable = MyContentsDB.GetDuplicateItemsTable();

                        // BAT인 경우
                        if (!String.IsNullOrEmpty(Plugin.BatActionID))
                        {
                            ActionResponse bat_response = new ActionResponse();
                            // 항목이 없는 경우 BAT 테스트 실패시킨다.
                            if (MyContentsDB.ContentsDataTable != null && MyContentsDB.ContentsDataTable.Rows.Count == 0)
                                bat_response.Parameter.ErrorCode = BATErrorCode.BAT_TEST_FAILED;
                            else
                                bat_response.Parameter.ErrorCode = BATErrorCode.BAT_TEST_SUCCEEDED;

                            EndBatTest(bat_response);
                        }
                    }
                    else
                    {
                        // Turning duplicates off is only applied while this plugin is the current
                        // one. Otherwise nothing is reloaded and no BAT result is sent.
                        if (Plugin.PluginHost.PluginTree.CurrentPlugin == Plugin)
                        {
                            if (SelectedPlaylist == null)
                            {
                                // Without a selected playlist, the full contents table comes back
                                // with its filter cleared. With a playlist, only the default view
                                // is refreshed.
                                ItemsTable = MyContentsDB.ContentsDataTable;
                                ItemsTable.DefaultView.RowFilter = "";
                            }

                            RefreshDefaultView();

                            // BAT인 경우
                            if (!String.IsNullOrEmpty(Plugin.BatActionID))
                            {
                                ActionResponse bat_response = new ActionResponse();
                                bat_response.Parameter.ErrorCode = BATErrorCode.BAT_TEST_SUCCEEDED;
                                EndBatTest(bat_response);
                            }
                        }
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(Plugin.BatActionID))
                    {
                        ActionResponse bat_response = new ActionResponse();
                        bat_response.Parameter.ErrorCode = BATErrorCode.BAT_TEST_SUCCEEDED;
                        EndBatTest(bat_response);
                    }
                }
            }
        }

        public ICommand ShowDuplicateItemsCommand
        {
            get
            {
                if (_showDuplicatedItemsCommand == null)
                    _showDuplicatedItemsCommand = new RelayCommand(ShowDuplicateItemsCommand_Execute, ShowDuplicateItemsCommand_CanExecute);
                return _showDuplicatedItemsCommand;
            }
        }

        /// <summary>
        /// Disabled while a named playlist is selected, or while the full list is shown but has no
        /// rows. Otherwise it is enabled only while duplicates are hidden. For example, 10 rows
        /// with duplicates hidden gives true, and any state with duplicates shown gives false.
        /// </summary>
        public bool ShowDuplicateItemsCommand_CanExecute(object sender)
        {
            // 플레이리스트를 선택한 상태이면 중복표시를 비활성화 시킴
            if (SelectedPlaylist != null && !String.IsNullOrEmpty(SelectedPlaylist.Name))
                return false;
            else if (!ShowDuplicated && ItemsTable != null && ItemsTable.Rows.Count <= 0)
                return false;
            else
                return !ShowDuplicated;
        }

        /// <summary>
        /// Switches to list mode first, then sets ShowDuplicated, which loads the duplicate table.
        /// </summary>
        public void ShowDuplicateItemsCommand_Execute(object sender)
        {
            MusicListView = MusicListView.List;     
            ShowDuplicated = true;
        }

        public ICommand ShowAllItemsCommand
        {
            get
            {
                if (_showAllItemsCommand == null)
                    _showAllItemsCommand = new RelayCommand(ShowAllItemsCommand_Execute, ShowAllItemsCommand_CanExecute);
                return _showAllItemsCommand;
            }
        }

        /// <summary>
        /// Enabled exactly when duplicates are shown, so Show All and Show Duplicates are never
        /// both enabled at once.
        /// </summary>
        public bool ShowAllItemsCommand_CanExecute(object sender)
        {
            return ShowDuplicated;
        }

        public void ShowAllItemsCommand_Execute(object sender)
        {
            ShowDuplicated = false;
        }

        /// <summary>
        /// Unlike most commands here, its can-execute test is a method,
        /// AnalyzeMoodCommand_CanExecute, not a lambda that always returns true.
        /// </summary>
        public ICommand AnalyzeMoodCommand
        {
            get
            {
                if (_AnalyzeMoodCommand == null)
                    _AnalyzeMoodCommand = new RelayCommand(AnalyzeMoodCommand_Execute, AnalyzeMoodCommand_CanExecute);
                return _AnalyzeMoodCommand;
            }
        }
    }
}
