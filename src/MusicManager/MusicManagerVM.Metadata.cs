/*
 * Lets the music manager edit song tags, either one cell at a time or for many selected songs at
 * once, and keeps the database rows, the visible tables and the grouped thumbnail view in step
 * with those edits; it also handles double-click playback, playlist selection and main-menu
 * entries. In the bulk edit, the command is enabled only when some selected row is an MP3, WMA or
 * WAV file with a zero DRMProperty. Values shared by the whole selection are gathered into a
 * dialog model, and on OK a background thread calls UpdateMetadata on each file and then updates
 * its database row on the dispatcher thread. A TaskProvider reports progress, and its Aborted
 * handler sets the cancel flag that the thread checks before each file. A single-cell edit goes
 * through SetDataRowValue, which writes the database, then the file tag through SaveMetaData, then
 * refreshes the playlist and group tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Kies.Interface.Database;
using Kies.Interface.Framework;
using Kies.Interface.MainUI;
using Kies.Interface.Multimedia;
using Kies.Interface.Multimedia.MediaPlay;
using Kies.Interface.Multimedia.Metadata;
using Kies.Interface.Util;
using Kies.Plugin.ContentsManagerLib;
using Kies.Plugin.MusicManager.Popup;
using Kies.UI.Controls;
using Kies.Plugin.MusicManager.Properties;
using Kies.Locale.Resources;

namespace Kies.Plugin.MusicManager
{
    public partial class MusicManagerVM : ContentsManagerBaseVM, IRichInfoArea
    {
        /// <summary>
        /// Reads the file's current tags, overwrites only the fields whose Is... flag is checked in
        /// the dialog model, and writes them back. Returns true without touching the file when it
        /// is not MP3, WMA or WAV. Returns false when the tags cannot be read or any exception is
        /// thrown.
        /// </summary>
        private bool UpdateMetadata(string filePath, MultiSelectedRegistrationInfoVM multiSelectedRegistrationInfoVM)
        {
            try
            {
                AudioMetadata metaData = null;
                EMediaType mediaType = Plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(filePath);

                // MP3 and WMA break straight out to the read below; the default branch also lets
                // WAV through, and every other type returns early.
                switch (mediaType)
                {
                    case EMediaType.AUDIO_MP3:
                    case EMediaType.AUDIO_WMA:
                        break;
                    default:
                        if (mediaType != EMediaType.AUDIO_WAV)
                        {
                            return true;
                        }
                        break;
                }

                // Both the returned flag and the out value must be good before any field is
                // changed.
                bool ret = Plugin.PluginHost.MetadataManager.GetAudioMetadata(filePath, out metaData);
                if (metaData == null || !ret)
                {
                    return false;
                }

                if (multiSelectedRegistrationInfoVM.IsAlbum)
                    metaData.Album = multiSelectedRegistrationInfoVM.Album;
                
                if (multiSelectedRegistrationInfoVM.IsArtist)
                    metaData.Artist = multiSelectedRegistrationInfoVM.Artist;
                
                if (multiSelectedRegistrationInfoVM.IsAlbumArtist)
                    metaData.AlbumArtist = multiSelectedRegistrationInfoVM.AlbumArtist;
                
                if (multiSelectedRegistrationInfoVM.IsGenre)
                    metaData.Genre = multiSelectedRegistrationInfoVM.Genre;
                
                if (multiSelectedRegistrationInfoVM.IsComposer)
                    metaData.Composer = multiSelectedRegistrationInfoVM.Composer;

                // DateReleased is text in the dialog model and is applied only if it parses as a
                // whole integer: "2005" sets Year to 2005, while "" or "2005-03" leaves the read
                // Year unchanged even when the box is checked.
                int year = 0;
                if (multiSelectedRegistrationInfoVM.IsDateReleased && int.TryParse(multiSelectedRegistrationInfoVM.DateReleased, out year))
                    metaData.Year = year;

                // Art is assigned only when checked, and the same IsAlbumArt flag is also passed
                // as the last argument of SetMetadata.
                byte[] AlbumArt = multiSelectedRegistrationInfoVM.AlbumArt;
                if (multiSelectedRegistrationInfoVM.IsAlbumArt)
                    metaData.AlbumArt = AlbumArt;

                return Plugin.PluginHost.MetadataManager.SetMetadata(filePath, metaData, false, multiSelectedRegistrationInfoVM.IsAlbumArt);
            }
            catch
            {
                // Any exception from reading, parsing or writing counts as a failure for this one
                // file, so the worker loop goes on to the next file.
                return false;
            }
        }

        /// <summary>
        /// Stops at the first row that passes IsUpdatableMetadata. An empty list returns false,
        /// which disables the edit command. foreach casts each item to DataRowView, so any other
        /// item type throws InvalidCastException.
        /// </summary>
        private bool IsEditableRegistrationInfo(IList datas)
        {
            foreach (DataRowView dataView in datas)
            {
                if (IsUpdatableMetadata(dataView))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same MP3/WMA/WAV filter as UpdateMetadata and also requires the row's
        /// DRMProperty to be zero.
        /// </summary>
        private bool IsUpdatableMetadata(DataRowView data)
        {
            EMediaType mediaType = Plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(data["FilePath"].ToString());

            switch (mediaType)
            {
                case EMediaType.AUDIO_MP3:
                case EMediaType.AUDIO_WMA:
                    break;
                default:
                    if (mediaType != EMediaType.AUDIO_WAV)
                    {
                        return false;
                    }
                    break;
            }

            // The cell is unboxed as long and then narrowed to int, so the column must hold a
            // boxed Int64; a DBNull or Int32 value throws InvalidCastException.
            if ((int)(long)(data["DRMProperty"]) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the column text if every row holds the same text, and an empty string otherwise.
        /// For example, "Live", "Live", "live" gives "" because string.Equals is ordinal and
        /// case-sensitive. The list must not be empty, or datas[0] throws.
        /// </summary>
        private string GetSameItem(IList datas, string columnName)
        {
            string sameValue = (datas[0] as DataRowView)[columnName].ToString();

            for (int i = 1; i < datas.Count; i++)
            {
                if (sameValue.Equals((datas[i] as DataRowView)[columnName].ToString()) == false)
                {
                    return string.Empty;
                }
            }

            return sameValue;
        }

        /// <summary>
        /// Returns the first row's art array itself, not a copy, only when every row has non-null
        /// art with the same length and bytes. It returns null for an empty or null list and
        /// whenever any row lacks art or differs.
        /// </summary>
        private byte[] GetSameAlbumArt(IList datas)
        {
            if (datas == null || datas.Count == 0)
                return null;

            byte[] compareValue = (datas[0] as DataRowView)["AlbumArt"] as byte[];
            if (compareValue == null)
                return null;

            for (int i = 1; i < datas.Count; i++)
            {
                byte[] checkValue = (datas[i] as DataRowView)["AlbumArt"] as byte[];

                // The length check comes first, so CompareByte only ever sees arrays of equal
                // length here.
                if (checkValue == null || compareValue.Length != checkValue.Length)
                {
                    return null;
                }

                if (CompareByte(compareValue, checkValue) == false)
                {
                    return null;
                }
            }

            return compareValue;
        }

        /// <summary>
        /// Moves i forward while the bytes match and reports equality when i reaches the second
        /// array's length. For {1,2,3} against {1,2,3}, the loop stops at i=3, which gives true;
        /// for {1,9,3} it stops at i=1, which gives false.
        /// </summary>
        private bool CompareByte(byte[] compareA, byte[] compareB)
        {
            bool result = false;
            int i = 0;

            for(;i < compareA.Length && compareA[i] == compareB[i]; i++);
            if (i == compareB.Length)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// The command is created on first access and cached in _EditRegistrationInfoCommand, so
        /// every read returns the same instance and the CanExecute delegate stays wired.
        /// </summary>
        public ICommand EditRegistrationInfoCommand
        {
            get
            {
                if (_EditRegistrationInfoCommand == null)
                {
                    _EditRegistrationInfoCommand = new Kies.MVVM.RelayCommand(EditRegistrationInfoCommand_Execute, EditRegistrationInfoCommand_CanExecute);
                }
                return _EditRegistrationInfoCommand;
            }
        }

        public bool EditRegistrationInfoCommand_CanExecute(object sender)
        {
            // A null selection disables the command before IsEditableRegistrationInfo can
            // enumerate it.
            return SelectedItems != null && IsEditableRegistrationInfo(SelectedItems);
        }

        /// <summary>
        /// Shows the selection's shared values in the dialog and, on OK, writes the checked ones to
        /// every updatable file on a worker thread.
        /// </summary>
        public void EditRegistrationInfoCommand_Execute(object sender)
        {
            // Copies the selection into a new list, so the worker thread enumerates a fixed set of
            // rows even if the user changes the selection later.
            IList datas = new List<object>(SelectedItems.Cast<object>());
            MultiSelectedRegistrationInfoVM vm = new MultiSelectedRegistrationInfoVM();
            // Each field is filled in only when all selected rows agree; mixed columns arrive in
            // the dialog as an empty string, and mixed art arrives as null.
            vm.Album = GetSameItem(datas, "Album");
            vm.Artist = GetSameItem(datas, "Artist");
            vm.AlbumArtist = GetSameItem(datas, "AlbumArtist");
            vm.Genre = GetSameItem(datas, "Genre");
            vm.Composer = GetSameItem(datas, "Composer");
            vm.DateReleased = GetSameItem(datas, "DateReleased");
            vm.AlbumArt = GetSameAlbumArt(datas);

            MultiSelectedRegistrationInfo view = new MultiSelectedRegistrationInfo();
            view.DataContext = vm;
            // If Show returns false, the method returns before any file or row is touched.
            if (!Kies.UI.Dialogs.KiesPopupFrame.Show(Application.Current.MainWindow, view, Res.MNU_Edit))
                return;

            // The progress task, the cancel flag and the counters must be reset before the thread
            // starts, because the thread reads _taskProvider, _totalCount and _currentIndex
            // straight away.
            InitTaskProvider(Res.MNU_Edit);
            _isMusicInfoUpdateCancel = false;
            _totalCount = datas.Count;
            _currentIndex = 0;
            IsThreadAlive = true;
            _musicRegistrationInfoUpdateThread = new System.Threading.Thread(() => MusicRegistrationInfoUpdateThread(datas, vm));
            // As a background thread, it does not keep the process alive when the application
            // exits.
            _musicRegistrationInfoUpdateThread.IsBackground = true;
            _musicRegistrationInfoUpdateThread.Start();
        }

        /// <summary>
        /// Walks the snapshot of rows in order. Each file is tag-written first, and its database
        /// row is updated only if that write succeeded.
        /// </summary>
        private void MusicRegistrationInfoUpdateThread(IList datas, MultiSelectedRegistrationInfoVM vm)
        {
            try
            {
                foreach (DataRowView data in datas)
                {
                    // The flag is checked only between files, so a file already being written
                    // finishes before the loop stops.
                    if (_isMusicInfoUpdateCancel)
                        return;
                    // The index is incremented before the integer division; with 3 files, progress
                    // goes 33, 66, 100.
                    _taskProvider.Current = ++_currentIndex * 100 / _totalCount;
                    string filePath = GetFilePath(data);
                    // Files that cannot be edited (another type, or DRM set) are skipped here, but
                    // they still count toward progress.
                    if (IsUpdatableMetadata(data) && UpdateMetadata(filePath, vm))
                    {
                        // Invoke blocks until the UI thread has applied the row update, so
                        // database row changes happen on the dispatcher thread one file at a time.
                        Plugin.Dispatcher.Invoke(new Action(() => UpdateRegistrationInfoRow(filePath, vm)));
                    }
                }
                // Complete is reached only when the loop ends normally; a cancel return or an
                // exception skips it.
                _taskProvider.Complete();
            }
            finally
            {
                // Runs on completion, on cancel and on an uncaught exception, so the alive flag
                // always drops and the list view is marked for a refresh.
                IsThreadAlive = false;
                IsNeedListViewRefresh = true;
            }
        }

        /// <summary>
        /// Writes the checked values to the file's database row, as UpdateMetadata wrote them to its
        /// tags.
        /// </summary>
        private void UpdateRegistrationInfoRow(string filePath, MultiSelectedRegistrationInfoVM vm)
        {
            // Parses the year with the same rule as UpdateMetadata, so the row and the tag get the
            // same year, and the database stores it as an int.
            int year = 0;
            if (vm.IsAlbum)
                MyContentsDB.SetDataRowValue(filePath, "Album", vm.Album);
            if (vm.IsArtist)
                MyContentsDB.SetDataRowValue(filePath, "Artist", vm.Artist);
            if (vm.IsAlbumArtist)
                MyContentsDB.SetDataRowValue(filePath, "AlbumArtist", vm.AlbumArtist);
            if (vm.IsGenre)
                MyContentsDB.SetDataRowValue(filePath, "Genre", vm.Genre);
            if (vm.IsComposer)
                MyContentsDB.SetDataRowValue(filePath, "Composer", vm.Composer);
            if (vm.IsDateReleased && int.TryParse(vm.DateReleased, out year))
                MyContentsDB.SetDataRowValue(filePath, "DateReleased", year);
            if (vm.IsAlbumArt)
                MyContentsDB.SetDataRowValue(filePath, "AlbumArt", vm.AlbumArt);
        }

        /// <summary>
        /// A fresh provider is made for each run, and its Aborted and Completed handlers are
        /// attached before it is registered with the progress manager, which shows it with an abort
        /// button.
        /// </summary>
        private void InitTaskProvider(string msg)
        {
            _taskProvider = new TaskProvider();
            _taskProvider.Aborted += new Action<ITaskProvider>(_taskProvider_Aborted);
            _taskProvider.Completed += new Action<ITaskProvider>(_taskProvider_Completed);
            _taskProvider.IsShowAbortButton = true;
            _taskProvider.Title = msg;
            Plugin.PluginHost.ProgressManager.RegisterTask(_taskProvider);
            ShowLoadingAnimation = true;
        }

        /// <summary>
        /// Retitles the task with the completion message, removes it from the progress manager and
        /// hides the loading animation.
        /// </summary>
        private void _taskProvider_Completed(ITaskProvider obj)
        {
            _taskProvider.Title = Res.MSG_CompleteAssignMusicInfo;
            Plugin.PluginHost.ProgressManager.DeRegisterTask(_taskProvider);
            ShowLoadingAnimation = false;
        }

        /// <summary>
        /// Uses both stop mechanisms, Thread.Abort on the worker and the flag the loop checks, then
        /// retitles the task with the cancel message and removes it like the completed path does.
        /// </summary>
        private void _taskProvider_Aborted(ITaskProvider obj)
        {
            _musicRegistrationInfoUpdateThread.Abort();
            _isMusicInfoUpdateCancel = true;
            _taskProvider.Title = Res.MSG_CancelAssignMusicInfo;
            Plugin.PluginHost.ProgressManager.DeRegisterTask(_taskProvider);
            ShowLoadingAnimation = false;
        }

        public override void ListViewCheckedCommand_Execute(object sender)
        {
            MusicListView = MusicListView.List;
        }

        public override void ThumnailViewCheckedCommand_Execute(object sender)
        {
            MusicListView = MusicListView.Thumbnail;
        }
 
        /// <summary>
        /// Acts only on left-button double-clicks. It ignores clicks on a column header or a
        /// checkbox, including an Image or Grid inside a checkbox template. In list view, the
        /// clicked element's row is played; in thumbnail view, a TextBlock click plays
        /// SelectedItem. A file that is missing on disk stops the action before Play.
        /// </summary>
        public override void DoubleClickCommand_Executed(object sender)
        {
            MouseButtonEventArgs e = sender as MouseButtonEventArgs;
            if (e != null && e.LeftButton == MouseButtonState.Pressed)
            {
                UIElement source = e.OriginalSource as UIElement;
                if (source != null)
                {
                    // Walks up the visual tree from the clicked element to look for an enclosing
                    // column header.
                    GridViewColumnHeader header = Kies.UI.Util.VisualTreeSearch.FindByParentType(source, typeof(GridViewColumnHeader)) as GridViewColumnHeader;
                    if (header != null)
                    {
                        return;
                    }
                    CheckBox checkBoxSender = e.OriginalSource as CheckBox;
                    if (checkBoxSender == null)
                    {
                        // Images and grids inside a checkbox template reach the checkbox through
                        // TemplatedParent, so clicks on a checkbox's inner parts are ignored too.
                        Image imageSender = e.OriginalSource as Image;
                        if (imageSender != null)
                        {
                            checkBoxSender = imageSender.TemplatedParent as CheckBox;
                        }
                        Grid gridSender = e.OriginalSource as Grid;
                        if (gridSender != null)
                        {
                            checkBoxSender = gridSender.TemplatedParent as CheckBox;
                        }
                    }
                    if (checkBoxSender != null)
                    {
                        return;
                    }
                }
 
                // The element the mouse device targets supplies the row through its DataContext.
                FrameworkElement senderElment = e.Device.Target as FrameworkElement;
                if (senderElment != null)
                {
                    DataRowView dr = senderElment.DataContext as DataRowView;
                    if (dr != null)
                    {
                        // The player gets a playlist provider built over the table's current
                        // DefaultView before playback starts.
                        _playListProvider = new MusicPlaylistProvider(ItemsTable.DefaultView);
                        Player.PlayListProvider = PlayListProvider;
                        if (dr.Row != null)
                        {
                            string filePath = GetFilePath(dr) as string;
                            bool fileExist = CheckFileExist(filePath, true);
                            if (fileExist == false)
                            {
                                return;
                            }
                        }
                        _isAlbumPlayMode = false;
                        Play(dr);
                        // The rich info pane is opened automatically only the first time a song is
                        // played; after that the saved setting stays true across sessions.
                        if (Settings.Default.IsRichInfoOpened == false)
                        {
                            //semaphore only work once.
                            IsRichInfoViewOpened = true;
                            Settings.Default.IsRichInfoOpened = true;
                            try
                            {
                                Settings.Default.Save();
                            }
                            catch (Exception ex)
                            {
                                // A failure to save the settings is only traced; playback has
                                // already started.
                                Trace.WriteLine(ex.Message + ex.StackTrace);
                            }
                        }
                    }
                    else if (senderElment is TextBlock && SelectedItem != null)
                    {
                        //for thumbnail
                        dr = SelectedItem as DataRowView;
                        if (dr != null)
                        {
                            if (dr.Row != null)
                            {
                                string filePath = GetFilePath(dr) as string;
                                bool fileExist = CheckFileExist(filePath, true);
                                if (fileExist == false)
                                {
                                    return;
                                }
                            }
                            _isAlbumPlayMode = false;
                            Play(dr);
                            if (Settings.Default.IsRichInfoOpened == false)
                            {
                                //semaphore only work once.
                                IsRichInfoViewOpened = true;
                                Settings.Default.IsRichInfoOpened = true;
                                try
                                {
                                    Settings.Default.Save();
                                }
                                catch (Exception ex)
                                {
                                    Trace.WriteLine(ex.Message + ex.StackTrace);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In thumbnail view, renaming a group label writes the new name into the grouping column
        /// of every song in that group. Blank input puts the old label back and changes nothing. In
        /// list view, the base implementation handles the edit.
        /// </summary>
        public override void ListViewColumnEditableTextChangedCommand_Execute(object sender)
        {
            if (IsThumbnailViewSelected)
            {
                EditableTextChangedEventArgs e = sender as EditableTextChangedEventArgs;
                if (e != null)
                {
                    EditableTextBlock editableTextBlockSender = ((RoutedEventArgs)e).Source as EditableTextBlock;
                    if (editableTextBlockSender != null)
                    {
                        if (e.NewValue != null)
                        {
                            string tempStr = e.NewValue;
                            tempStr = tempStr.Trim();
                            // For example, "  " trims to an empty string, so the old text is
                            // restored and the method returns.
                            if (tempStr.Length <= 0)
                            {
                                if (e.OldValue != null)
                                {
                                    editableTextBlockSender.Text = e.OldValue;
                                }
                                return;
                            }
                        }
                        DataRowView dr = editableTextBlockSender.DataContext as DataRowView;
                        // The text block must also carry a Tag, or the rename is not applied.
                        if (dr != null && editableTextBlockSender.Tag != null)
                        {
                            try
                            {
                                // The edited row's GroupName selects the songs, and the column
                                // written is the name of the current MusicGroupType member, for
                                // example "Album".
                                string groupName = dr.Row.Field<string>("GroupName");
                                DataRow[] groupRows = GetMusicGroupItems(groupName);
                                foreach (DataRow groupRow in groupRows)
                                {
                                    // This calls the base implementation directly, not the
                                    // override in this file, so no SaveMetaData call happens here.
                                    base.SetDataRowValue(groupRow, Enum.GetName(typeof(MusicGroupType), MusicGroupType), e.NewValue);
                                }

                                // The group table is rebuilt once, after every song in the group
                                // has been changed.
                                SetProfitMusicGroupTable();
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine(ex.Message + ex.StackTrace);
                            }
                        }
                    }
                }
            }
            else
            {
                base.ListViewColumnEditableTextChangedCommand_Execute(sender);
            }
        }

        public override void EditSmartPlayListCommand_Execute(object sender)
        {
            // Outside list view, the group table is rebuilt after the base edit so the thumbnails
            // match the smart playlist's new contents.
            base.EditSmartPlayListCommand_Execute(sender);
            if (MusicListView != MusicListView.List)
            {
                SetProfitMusicGroupTable();
            }
        }

        /// <summary>
        /// Writes the database first, then the file tag through SaveMetaData, whose result is not
        /// checked. If a user playlist or a limited smart playlist is shown, the same change is
        /// made to its ItemsTable row, which is looked up by primary key, so that table needs a
        /// primary key on FilePath.
        /// </summary>
        public override void SetDataRowValue(string filePath, string columnName, object newValue)
        {
            if (MyContentsDB == null)
            {
                return;
            }

            MyContentsDB.SetDataRowValue(filePath, columnName, newValue);
            SaveMetaData(filePath, columnName, newValue);
            if (SelectedPlaylist != null)
            {
                if (IsUserPlaylistSelected
                        || (IsSmartPlaylistSelected && ((SmartPlaylistProperty)SelectedPlaylist.PlaylistProperty).IsCheckLimit))
                {
                    if (ItemsTable != null)
                    {
                        DataRow dr = ItemsTable.Rows.Find(filePath);
                        if (dr != null)
                        {
                            dr.BeginEdit();
                            dr[columnName] = newValue;
                            dr.EndEdit();
                        }
                    }
                }

                //for Thumnail
                if (IsSmartPlaylistSelected && ((SmartPlaylistProperty)SelectedPlaylist.PlaylistProperty).IsCheckLimit)
                {
                    // A limited smart playlist also has its whole table rebuilt, and, outside list
                    // view, its group table as well.
                    SetProfitTable();
                    if (MusicListView != MusicListView.List)
                    {
                        SetProfitMusicGroupTable();
                    }
                }
            }
        }

        /// <summary>
        /// Lists the columns that have a matching tag field; any other column, such as FilePath,
        /// returns false and no tag is written.
        /// </summary>
        private bool CheckIsSaveMetaDataColumn(string columnName)
        {
            bool result = false;
            switch (columnName)
            {
                case "Title":
                case "Album":
                case "Artist":
                case "AlbumArtist":
                case "Composer":
                case "Genre":
                case "TrackNo":
                case "DiscNo":
                case "Rating":
                case "AlbumRating":
                case "DateReleased":
                    result = true;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reads the file's tags, changes the one field that matches the column, and writes them
        /// back with both flags false. Text columns use 'as string', so a value that is not a
        /// string sets the field to null. Number columns use int.Parse on ToString(), so null or
        /// non-numeric input throws, and nothing here catches it.
        /// </summary>
        public bool SaveMetaData(string filePath, string columnName, object newValue)
        {
            if (!CheckIsSaveMetaDataColumn(columnName))
            {
                return false;
            }

            AudioMetadata metaData = null;

            bool ret = Plugin.PluginHost.MetadataManager.GetAudioMetadata(filePath, out metaData);
            if (metaData == null || !ret)
            {
                return false;
            }

            switch (columnName)
            {
                case "Title":
                    metaData.Title = newValue as string;
                    break;
                case "Album":
                    metaData.Album = newValue as string;
                    break;
                case "Artist":
                    metaData.Artist = newValue as string;
                    break;
                case "AlbumArtist":
                    metaData.AlbumArtist = newValue as string;
                    break;
                case "Composer":
                    metaData.Composer = newValue as string;
                    break;
                case "Genre":
                    metaData.Genre = newValue as string;
                    break;
                case "TrackNo":
                    metaData.TrackNo = int.Parse(newValue.ToString());
                    break;
                case "DiscNo":
                    metaData.DiscNum = int.Parse(newValue.ToString());
                    break;
                case "Rating":
                    metaData.Rating = int.Parse(newValue.ToString());
                    break;
                case "AlbumRating":
                    metaData.AlbumRating = int.Parse(newValue.ToString());
                    break;
                case "DateReleased":
                    int year = 0;
                    // Only a string that parses as an integer sets Year; a value of any other type
                    // leaves Year as it was read, and the rest is still written.
                    if (Int32.TryParse(newValue as string, out year))
                    {
                        metaData.Year = year;
                    }
                    break;
            }
            return Plugin.PluginHost.MetadataManager.SetMetadata(filePath, metaData, false, false);
        }

        private DataRow[] GetMusicGroupItems(string groupName)
        {
            // Builds a DataTable.Select filter such as Album = '...'; the group name goes through
            // MakeArgumentForEqualStatement before being placed inside the quotes.
            return ItemsTable.Select(Enum.GetName(typeof(MusicGroupType), MusicGroupType) + " = '" + Plugin.PluginHost.CoreDBManager.MakeArgumentForEqualStatement(groupName) + "'");
        }

        /// <summary>
        /// When a list is deselected after the search text changed, it is marked for a refresh: the
        /// named playlist, or all items when the playlist is null. When the all-items list is
        /// selected without the plugin tree item being selected, only a usage action is logged.
        /// Otherwise the base selection runs, the view type is restored, the group table is
        /// rebuilt, and the player's playlist provider is refreshed.
        /// </summary>
        public override void OnPlaylistSelected(IPluginPlaylist playlist, bool isSelected)
        {
            if (isSelected == false && _searchTextChanged)
            {
                if (playlist != null)
                {
                    ((IMusicDB)MyContentsDB).SetPlaylistRefresh(playlist.Name);
                }
                else // allItems
                {
                    PluginSearchTextChanged = true;
                }
            }

            if (IsAllItemsListSelected && Plugin.IsPluginTreeItemSelected == false)
            {
                Plugin.PluginHost.CRMManager.AddAction(CRM_Category.LIST_VIEW_CHANGE, PCMusicAction.ALLSONGS);
                return;
            }

            base.OnPlaylistSelected(playlist, isSelected);
            OnPropertyChanged("IsThumbnailModeAvailable");
            if (MusicListView == MusicListView.Detail)
            {
                // Detail mode is replaced with the view type saved in settings, which is stored as
                // an int and cast back.
                MusicListView = (MusicListView)Settings.Default.MusicListViewType;
            }
            SetProfitMusicGroupTable();
            // The flag is cleared only after SetProfitMusicGroupTable, which reads it.
            _searchTextChanged = false;
            if (ItemsTable != null)
            {
                _playListProvider = new MusicPlaylistProvider(ItemsTable.DefaultView);

                // The new provider is handed to the player only while it is idle, so a song that
                // is playing keeps its current queue.
                if (Player.IsPlaying == false)
                {
                    Player.PlayListProvider = PlayListProvider;
                }

                if (isSelected)
                {
                    ShowDuplicated = false;
                    if (IsSmartPlaylistSelected)
                    {
                        Plugin.PluginHost.CRMManager.AddAction(CRM_Category.LIST_VIEW_CHANGE, PCMusicAction.SMARTPLAYLIST);
                    }
                    else if (IsUserPlaylistSelected)
                    {
                        Plugin.PluginHost.CRMManager.AddAction(CRM_Category.LIST_VIEW_CHANGE, PCMusicAction.PLAYLIST);
                    }
                }

                Sortupdate = true;
            }
        }

        /// <summary>
        /// For a smart playlist with a limit, the method reloads its property, fetches the limited
        /// table and its total count, applies the stored filter and sort, and rebinds the player.
        /// It then selects again the row whose FilePath matches the previous selection, if that row
        /// is still present. Every other case goes to the base.
        /// </summary>
        public override void SetProfitTable()
        {
            OnPropertyChanged("MusicListViewVisibility");
            if (SelectedPlaylist != null
                && SelectedPlaylist.PlaylistType == EPlaylistType.Smart)
            {
                SmartPlaylistProperty sp = MyContentsDB.GetSmartPlaylistProperty(SelectedPlaylist.Name);
                SelectedPlaylist.PlaylistProperty = sp;
                if (sp.IsCheckLimit)
                {
                    DataRowView drv = SelectedItem as DataRowView;
                    // If there is no single selected item, the first row of a multi-selection is
                    // used.
                    if (drv == null && SelectedItems != null && SelectedItems.Count > 0)
                    {
                        drv = SelectedItems[0] as DataRowView;
                    }
                    string oldSelectionFilePath = GetFilePath(drv) as string;

                    int totalItemCount = 0;
                    ItemsTable = ((IMusicDB)MyContentsDB).GetSmartPlaylistTable(SelectedPlaylist.Name, ref totalItemCount);
                    ((SmartPlaylistProperty)SelectedPlaylist.PlaylistProperty).LimitedItemCount = totalItemCount;
                    DefaultRowFilter = sp.GetSmartPlaylistFilter();
                    ItemsTable.DefaultView.RowFilter = DefaultRowFilter;
                    ItemsTable.DefaultView.Sort = sp.GetSmartPlaylistOrder();
                    _playListProvider = new MusicPlaylistProvider(ItemsTable.DefaultView);

                    Player.PlayListProvider = PlayListProvider;

                    // The query is deferred, so Count() and First() each enumerate the filtered
                    // view.
                    var existItem = from row in ItemsTable.DefaultView.Cast<DataRowView>()
                                    where row.Row.Field<string>("FilePath").Equals(oldSelectionFilePath)
                                    select row;

                    if (existItem != null && existItem.Count() > 0)
                    {
                        SelectedItem = existItem.First();
                    }
                    return;
                }
            }

            base.SetProfitTable();
        }

        /// <summary>
        /// Gets the group table from the source that matches the list kind. For all items it passes
        /// SearchText and the base's search-changed flag and then clears that flag; for a smart
        /// playlist it passes the current row filter and the limited count; for a user playlist it
        /// passes SearchText. Afterward it restores the group selection and refreshes the thumbnail
        /// state.
        /// </summary>
        public void SetProfitMusicGroupTable()
        {
            if (MyContentsDB == null)
            {
                return;
            }

            this.IsGroupTableChanging = true;
            if (IsAllItemsListSelected)
            {
                this.MusicGroupTable = ((IMusicDB)MyContentsDB).GetMusicGroupTable(this.MusicGroupType, this.SearchText, base.PluginSearchTextChanged);
                base.PluginSearchTextChanged = false;
            }
            else if (IsSmartPlaylistSelected)
            {
                if (SelectedPlaylist == null || ItemsTable == null)
                {
                    return;
                }

                MusicGroupTable = ((IMusicDB)MyContentsDB).GetSmartPlaylistMusicGroupTable(SelectedPlaylist.Name, ItemsTable.DefaultView.RowFilter, MusicGroupType, ((SmartPlaylistProperty)SelectedPlaylist.PlaylistProperty).LimitedItemCount, _searchTextChanged);
            }
            else
            {
                if (SelectedPlaylist == null)
                {
                    return;
                }

                MusicGroupTable = ((IMusicDB)MyContentsDB).GetPlaylistMusicGroupTable(SelectedPlaylist.Name, MusicGroupType, this.SearchText, _searchTextChanged);
            }

            // IsGroupTableChanging is cleared only once a non-null group table is in hand; the
            // earlier returns leave it set.
            if (MusicGroupTable == null)
            {
                return;
            }
            this.IsGroupTableChanging = false;
            // The selection index comes from the selected song's group. A pending MusicgroupName
            // takes priority and moves the dispatcher work to ContextIdle priority.
            if (MusicGroupTable.DefaultView.Count > 0)
            {
                DispatcherPriority tempPriority = DispatcherPriority.Normal;
                int musicGroupIndex = GetMusicGroupIndexFromSelectedItem();

                if (!System.String.IsNullOrEmpty(MusicgroupName))
                {
                    musicGroupIndex = FindGroupItemIndexInMusicGroupTable(MusicgroupName);
                    tempPriority = DispatcherPriority.ContextIdle;
                }

                if (musicGroupIndex >= 0)
                {
                    // Inside the action, the pending name is looked up again and then cleared, so
                    // a pending name is used once; the index bound check guards against a table
                    // that has shrunk.
                    Plugin.Dispatcher.Invoke(tempPriority,
                        new Action(() =>
                        {
                            MusicGroupSelectedItems.Clear();

                            if (!System.String.IsNullOrEmpty(MusicgroupName))
                            {
                                musicGroupIndex = FindGroupItemIndexInMusicGroupTable(MusicgroupName);
                                MusicgroupName = "";
                            }
                            if (musicGroupIndex >= 0 && musicGroupIndex < MusicGroupTable.DefaultView.Count)
                            {
                                MusicGroupSelectedItems.Add(MusicGroupTable.DefaultView[musicGroupIndex]);

                            }
              
                        }));

                    // Set after Invoke returns, so it takes the index found before the action ran,
                    // even if the action found a different one.
                    this.MusicGroupSelectedIndex = musicGroupIndex;
                }
                else if (SelectedItem == null)
                {
                    // If no group matches and no song is selected, the group selection is cleared.
                    this.MusicGroupSelectedItem = null;
                }
            }

            // Thumbnail selection and play state are refreshed on every path that gets this far.
            OnThumbnailViewItemsSelectionChanged();
            RefreshThumbnailPlayState();
        }

        /// <summary>
        /// Works only when songs are grouped by Album, Artist or Genre and something is selected.
        /// It reads the song's value in the grouping column, finds the group row with that
        /// GroupName, and returns that row's position in the group view, or -1.
        /// </summary>
        private int GetMusicGroupIndexFromSelectedItem()
        {
            if (((MusicGroupType != MusicGroupType.Album)
                && (MusicGroupType != MusicGroupType.Artist)
                && (MusicGroupType != MusicGroupType.Genre))
                || base.SelectedItems.Count <= 0)
            {
                return -1;
            }

            string musicGroupType = Enum.GetName(typeof(MusicGroupType), MusicGroupType);
            if (System.String.IsNullOrEmpty(musicGroupType))
            {
                return -1;
            }

            DataRowView selectedmusicItem = base.SelectedItem as DataRowView;
            if (selectedmusicItem == null)
            {
                selectedmusicItem = base.SelectedItems[0] as DataRowView;
            }

            // A detached or deleted row can no longer be read for its group value, so -1 is
            // returned.
            if (selectedmusicItem.Row.RowState == DataRowState.Detached ||
                selectedmusicItem.Row.RowState == DataRowState.Deleted)
            {
                return -1;
            }
            string setStr = Plugin.PluginHost.CoreDBManager.MakeArgumentForEqualStatement(selectedmusicItem[musicGroupType].ToString());
            setStr = "GroupName = '" + setStr + "'";

            DataRow[] dr = MusicGroupTable.Select(setStr);

            if (dr != null && dr.Length > 0
                && dr[0].RowState != DataRowState.Detached
                && dr[0].RowState != DataRowState.Deleted)
            {
                // DataView.Find searches the view's sort key, so it is used only when the sort is
                // exactly "GroupName". Any other sort, for example "GroupName DESC", falls back to
                // the linear scan.
                if (MusicGroupTable.DefaultView.Sort.Equals("GroupName") == false)
                {
                    return FindGroupItemIndexInMusicGroupTable(dr[0]["GroupName"].ToString());
                }
                return MusicGroupTable.DefaultView.Find(dr[0]["GroupName"]);
            }

            return -1;
        }

        /// <summary>
        /// Scans the view in display order and returns the first row whose GroupName matches
        /// exactly by ordinal comparison, or -1.
        /// </summary>
        private int FindGroupItemIndexInMusicGroupTable(string groupName)
        {
            for (int iter = 0; iter < MusicGroupTable.DefaultView.Count; iter++)
            {
                if (MusicGroupTable.DefaultView[iter]["GroupName"].ToString() == groupName)
                {
                    return iter;
                }
            }

            return -1;
        }

        public override void UnSetMainMenuCommand()
        {
            // The Duplicate and AllDisplay entries that SetMainMenuCommand adds are removed here
            // before the base removes its own entries.
            base.Plugin.PluginHost.MainMenu.UnSetMenuCommand(Res.MNU_File, Res.MNU_Duplicate);
            base.Plugin.PluginHost.MainMenu.UnSetMenuCommand(Res.MNU_File, Res.MNU_AllDisplay);

            base.UnSetMainMenuCommand();
        }

        public override void SetMainMenuCommand()
        {
            base.Plugin.PluginHost.MainMenu.SetMenuCommand(Res.MNU_File, Res.MNU_Duplicate, this.ShowDuplicateItemsCommand);
            base.Plugin.PluginHost.MainMenu.SetMenuCommand(Res.MNU_File, Res.MNU_AllDisplay, this.ShowAllItemsCommand);

            base.SetMainMenuCommand();
        }

        public override void InitMainMenuCommand()
        {
            // Both import entries use one format resource, filled with the name of the source
            // application.
            base.Plugin.PluginHost.MainMenu.SetMenuCommand(Res.MNU_File, Res.MNU_NewMusicPlaylist, this.AddMusicPlaylistCommand);
            base.Plugin.PluginHost.MainMenu.SetMenuCommand(Res.MNU_File, Res.MNU_NewSmartMusicPlaylist, this.MakeSmartPlaylistCommand);   
            base.Plugin.PluginHost.MainMenu.SetMenuCommand(Res.MNU_File, string.Format(Res.MNU_ImportITunesPlayList, "iTunes"), this.ImportItunesPlayListCommand);
            base.Plugin.PluginHost.MainMenu.SetMenuCommand(Res.MNU_File, string.Format(Res.MNU_ImportITunesPlayList, "Windows Media Player"), this.ImportWMPPlayListCommand);
           
	        base.InitMainMenuCommand();
        }

        public override void Init()
        {
            // The base set-up runs first, and then the playlist name, the sidebar icon, the menu
            // entries, the playlist and the play state are set up on top of it.
            base.Init();
            this.NewPlaylistName = Res.MNU_NewMusicPlaylist;
            base.Plugin.PluginTreeIconPath = "pack://application:,,,/Kies.Theme;Component/Images/Main/sidebar_music_icon.png";
            this.InitMainMenuCommand();
            this.InitializePlayList();
            ResetPlayState();
        }
    }
}
