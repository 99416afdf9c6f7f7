// Stand-in for the host's shared contents-manager view model (Kies.Plugin.ContentsManagerLib.ContentsManagerBaseVM): state, life cycle, selection, search and view commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using Kies.Interface.Database;
using Kies.Interface.Framework;
using Kies.Interface.MainUI;
using Kies.Locale.Resources;
using Kies.MVVM;
using Kies.UI.Controls;

namespace Kies.Plugin.ContentsManagerLib
{
    public abstract partial class ContentsManagerBaseVM : ViewModelBase
    {
        protected string _searchText = string.Empty;
        protected bool _filterPendingFlag;

        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();
        private DataTable _itemsTable;
        private object _selectedItem;
        private IList _selectedItems = new ArrayList();
        private int _selectedIndex = -1;
        private IPluginPlaylist _selectedPlaylist;
        private ListSortDirection _sortType;
        private bool _isThumbnailViewSelected;
        private bool _isAllSelected;
        private bool _showLoadingAnimation;
        private bool _isShowMainContextMenu;
        private bool _isShowSeparator;
        private bool _isExistDeleteTargetItems;
        private bool _isExistTransferDeviceTargetItems;
        private bool _isRefreshed;
        private bool _isNeedListViewRefresh;

        public ContentsManagerBaseVM(IPlugin plugin, EContentsType contentsType)
        {
            Plugin = plugin;
            MyContentsType = contentsType;
            MyContentsDB = plugin.PluginHost.MusicDB;
            DefaultRowFilter = string.Empty;
            ItemsTable = MyContentsDB.ContentsDataTable;
            SmartPlaylistContextMenu = new ContextMenu();
            UserPlaylistContextMenu = new ContextMenu();
            AutoPlaylistContextMenu = new ContextMenu();
            Init();
        }

        #region State

        public IPlugin Plugin { get; private set; }
        public IMediaDB MyContentsDB { get; private set; }
        public EContentsType MyContentsType { get; private set; }
        public ManagerType Type { get; set; }
        public string DefaultRowFilter { get; set; }
        public string NewPlaylistName { get; set; }
        public bool PluginSearchTextChanged { get; set; }
        public bool IsAddItemWorking { get; private set; }
        public ContextMenu SmartPlaylistContextMenu { get; private set; }
        public ContextMenu UserPlaylistContextMenu { get; private set; }
        public ContextMenu AutoPlaylistContextMenu { get; private set; }

        public DataTable PlaylistTable
        {
            get { return MyContentsDB.PlaylistTable; }
        }

        public DataTable ItemsTable
        {
            get { return _itemsTable; }
            set
            {
                if (_itemsTable != null)
                {
                    _itemsTable.RowChanged -= ItemsTable_RowChanged;
                }
                _itemsTable = value;
                if (_itemsTable != null)
                {
                    _itemsTable.RowChanged += ItemsTable_RowChanged;
                }
                OnPropertyChanged("ItemsTable");
            }
        }

        public object SelectedItem
        {
            get { return _selectedItem; }
            set { SetValue(ref _selectedItem, value); }
        }

        public IList SelectedItems
        {
            get { return _selectedItems; }
            set { SetValue(ref _selectedItems, value); }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { SetValue(ref _selectedIndex, value); }
        }

        public IPluginPlaylist SelectedPlaylist
        {
            get { return _selectedPlaylist; }
            set
            {
                SetValue(ref _selectedPlaylist, value);
                ((IPlaylistFramework)Plugin).SelectedPlaylist = value;
                OnPropertyChanged("IsAllItemsListSelected");
                OnPropertyChanged("IsUserPlaylistSelected");
                OnPropertyChanged("IsSmartPlaylistSelected");
            }
        }

        public bool IsAllItemsListSelected
        {
            get { return SelectedPlaylist == null; }
        }

        public bool IsUserPlaylistSelected
        {
            get { return SelectedPlaylist != null && SelectedPlaylist.PlaylistType == EPlaylistType.User; }
        }

        // Auto playlists are smart playlists the manager made itself.
        public bool IsSmartPlaylistSelected
        {
            get { return SelectedPlaylist != null && SelectedPlaylist.PlaylistType != EPlaylistType.User; }
        }

        public abstract string SearchText { get; set; }

        public ListSortDirection SortType
        {
            get { return _sortType; }
            set { SetValue(ref _sortType, value); }
        }

        public abstract bool Sortupdate { get; set; }

        public virtual bool IsNeedListViewRefresh
        {
            get { return _isNeedListViewRefresh; }
            set { SetValue(ref _isNeedListViewRefresh, value); }
        }

        public bool IsThumbnailViewSelected
        {
            get { return _isThumbnailViewSelected; }
            set { SetValue(ref _isThumbnailViewSelected, value); }
        }

        public bool IsAllSelected
        {
            get { return _isAllSelected; }
            set { SetValue(ref _isAllSelected, value); }
        }

        public bool ShowLoadingAnimation
        {
            get { return _showLoadingAnimation; }
            set { SetValue(ref _showLoadingAnimation, value); }
        }

        public bool IsShowMainContextMenu
        {
            get { return _isShowMainContextMenu; }
            set { SetValue(ref _isShowMainContextMenu, value); }
        }

        public bool IsShowSeparator
        {
            get { return _isShowSeparator; }
            set { SetValue(ref _isShowSeparator, value); }
        }

        public bool IsExistDeleteTargetItems
        {
            get { return _isExistDeleteTargetItems; }
            set { SetValue(ref _isExistDeleteTargetItems, value); }
        }

        public bool IsExistTransferDeviceTargetItems
        {
            get { return _isExistTransferDeviceTargetItems; }
            set { SetValue(ref _isExistTransferDeviceTargetItems, value); }
        }

        public bool IsRefreshed
        {
            get { return _isRefreshed; }
            set { SetValue(ref _isRefreshed, value); }
        }

        #endregion

        #region Life cycle

        public virtual void Init()
        {
            InitPluginContextMenu();
        }

        public virtual void InitPluginContextMenu()
        {
            Plugin.ContextMenu.Items.Add(new Separator());
            Plugin.ContextMenu.Items.Add(new MenuItem { Header = "Add Files...", Command = AddFilesCommand });
            Plugin.ContextMenu.Items.Add(new MenuItem { Header = "Add Folder...", Command = AddFolderCommand });
        }

        public virtual void InitMainMenuCommand()
        {
            Plugin.PluginHost.MainMenu.SetMenuCommand(Res.MNU_File, "Add Files...", AddFilesCommand);
            Plugin.PluginHost.MainMenu.SetMenuCommand(Res.MNU_File, "Add Folder...", AddFolderCommand);
        }

        // Entries that only make sense while this manager is on screen.
        public virtual void SetMainMenuCommand()
        {
            Plugin.PluginHost.MainMenu.SetMenuCommand(Res.MNU_File, Res.MNU_Delete, DeleteCommand);
        }

        public virtual void UnSetMainMenuCommand()
        {
            Plugin.PluginHost.MainMenu.UnSetMenuCommand(Res.MNU_File, Res.MNU_Delete);
        }

        public virtual void OnPluginLoaded()
        {
            SetMainMenuCommand();
            RefreshDefaultView();
        }

        public virtual void UnloadPlugin()
        {
            UnSetMainMenuCommand();
            Plugin.StatusBarMessage = string.Empty;
        }

        // The plug-in's own tree node shows the whole library.
        public virtual void OnPluginTreeItemSelected(bool isSelected)
        {
            if (isSelected)
            {
                OnPlaylistSelected(null, true);
            }
        }

        public virtual void TaskProvider_Completed(ITaskProvider obj)
        {
            Plugin.PluginHost.ProgressManager.DeRegisterTask(obj);
        }

        // The worker sees obj.IsAborted and stops after the file it is on.
        public virtual void TaskProvider_Aborted(ITaskProvider obj)
        {
            obj.Title = "Cancelled: " + obj.Title;
            Plugin.PluginHost.ProgressManager.DeRegisterTask(obj);
        }

        private ITaskProvider StartTask(string title)
        {
            ITaskProvider task = new TaskProvider { Title = title, IsShowAbortButton = true };
            task.Completed += TaskProvider_Completed;
            task.Aborted += TaskProvider_Aborted;
            Plugin.PluginHost.ProgressManager.RegisterTask(task);
            return task;
        }

        #endregion

        #region Selection

        public ICommand ItemSelectionChangedCommand
        {
            get { return Command(ItemSelectionChangedCommand_Execute); }
        }

        // sender: the list's SelectionChangedEventArgs, or the selected items themselves
        public virtual void ItemSelectionChangedCommand_Execute(object sender)
        {
            SelectionChangedEventArgs e = sender as SelectionChangedEventArgs;
            ListBox list = e != null ? e.Source as ListBox : null;
            IList items = list != null ? list.SelectedItems : sender as IList;
            if (items == null)
            {
                return;
            }
            SelectedItems = new ArrayList(items);
            SelectedItem = list != null ? list.SelectedItem : items.Cast<object>().FirstOrDefault();
            IsAllSelected = list != null && list.Items.Count > 0 && items.Count == list.Items.Count;
            OnItemSelectionChanged();
        }

        public virtual void OnItemSelectionChanged()
        {
            IsExistDeleteTargetItems = DeleteCommand_CanExecute(null);
            IsExistTransferDeviceTargetItems = TransferToDeviceMenuMouseDownCommand_CanExecute(null);
            Plugin.StatusBarMessage = GetRefreshedContentInfo(SelectedItems.Count > 0 ? SelectedItems : ItemsTable.DefaultView);
        }

        public ICommand ContextMenuOpeningCommand
        {
            get { return Command(ContextMenuOpeningCommand_Execute); }
        }

        public virtual void ContextMenuOpeningCommand_Execute(object sender)
        {
            IsShowMainContextMenu = SelectedItems.Count > 0;
            IsExistDeleteTargetItems = DeleteCommand_CanExecute(null);
            IsExistTransferDeviceTargetItems = TransferToDeviceMenuMouseDownCommand_CanExecute(null);
        }

        // Status-bar text for a list of rows: how many, their playing time and size.
        public string GetRefreshedContentInfo(IList items)
        {
            DataRow[] rows = items.OfType<DataRowView>().Select(r => r.Row).Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached).ToArray();
            TimeSpan time = TimeSpan.FromTicks(rows.Sum(r => r.Field<TimeSpan>("Duration").Ticks));
            return string.Format("{0} item(s), {1}:{2:mm\\:ss}, {3:0.0} MB", rows.Length, (int)time.TotalHours, time, rows.Sum(r => r.Field<long>("FileSize")) / 1048576.0);
        }

        #endregion

        #region Search

        // Typing restarts nothing: one short wait collects the keystrokes, then the filter is applied once.
        public void RunBgwSearch()
        {
            if (_filterPendingFlag)
            {
                return;
            }
            _filterPendingFlag = true;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, e) => Thread.Sleep(300);
            worker.RunWorkerCompleted += OnBgwSearchRunWorkerCompleted;
            worker.RunWorkerAsync();
        }

        public abstract void OnBgwSearchRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e);

        public void OnSearchTextChanged()
        {
            string filter = DefaultRowFilter;
            if (!string.IsNullOrEmpty(SearchText))
            {
                string value = Plugin.PluginHost.CoreDBManager.MakeArgumentForEqualStatement(
                    string.Concat(SearchText.Select(c => "*%[]".IndexOf(c) >= 0 ? "[" + c + "]" : c.ToString())));
                string search = string.Format("(Title LIKE '%{0}%' OR Album LIKE '%{0}%' OR Artist LIKE '%{0}%' OR Genre LIKE '%{0}%')", value);
                filter = string.IsNullOrEmpty(filter) ? search : "(" + filter + ") AND " + search;
            }
            ItemsTable.DefaultView.RowFilter = filter;
            Plugin.StatusBarMessage = GetRefreshedContentInfo(ItemsTable.DefaultView);
        }

        public void RefreshDefaultView()
        {
            OnSearchTextChanged();
            IsNeedListViewRefresh = true;
        }

        #endregion

        #region View commands

        public abstract void ShowListViewCommand_Execute(object sender);

        public abstract void ShowThumbnailViewCommand_Execute(object sender);

        public ICommand ListViewCheckedCommand
        {
            get { return Command(ListViewCheckedCommand_Execute); }
        }

        public abstract void ListViewCheckedCommand_Execute(object sender);

        public ICommand ThumnailViewCheckedCommand
        {
            get { return Command(ThumnailViewCheckedCommand_Execute); }
        }

        public abstract void ThumnailViewCheckedCommand_Execute(object sender);

        public ICommand ThumbnailIncreaseSort
        {
            get { return Command(x => ThumbnailIncreaseSort_Executed()); }
        }

        public abstract void ThumbnailIncreaseSort_Executed();

        public ICommand ThumbnailDecreaseSort
        {
            get { return Command(x => ThumbnailDecreaseSort_Executed()); }
        }

        public abstract void ThumbnailDecreaseSort_Executed();

        public ICommand DoubleClickCommand
        {
            get { return Command(DoubleClickCommand_Executed); }
        }

        public abstract void DoubleClickCommand_Executed(object sender);

        // Plays the selected row, from the player's list when the row is in it.
        public void OpenCommand_Execute(object sender)
        {
            DataRowView row = SelectedItem as DataRowView;
            if (row == null || !CheckFileExist(GetFilePath(row), true))
            {
                return;
            }
            string filePath = GetFilePath(row);
            IPlayerControl player = Plugin.PluginHost.Player;
            if (player.PlayListProvider != null && player.PlayListProvider.Set(filePath, row["Title"] as string, null))
            {
                player.PlayAt(player.PlayListProvider.CurrentIndex, Plugin);
            }
            else
            {
                player.OwnerPlugin = Plugin;
                player.Source = filePath;
                player.Play();
            }
        }

        public ICommand ListViewColumnEditableTextChangedCommand
        {
            get { return Command(ListViewColumnEditableTextChangedCommand_Execute); }
        }

        // An edited cell: the EditableTextBlock's Tag names the column, its DataContext is the row.
        public virtual void ListViewColumnEditableTextChangedCommand_Execute(object sender)
        {
            EditableTextChangedEventArgs e = sender as EditableTextChangedEventArgs;
            EditableTextBlock textBlock = e != null ? e.Source as EditableTextBlock : null;
            if (textBlock != null && textBlock.Tag != null && textBlock.DataContext is DataRowView && e.NewValue != e.OldValue)
            {
                SetDataRowValue((DataRowView)textBlock.DataContext, textBlock.Tag.ToString(), e.NewValue);
            }
        }

        #endregion

        private ICommand Command(Action<object> execute, Predicate<object> canExecute = null, [CallerMemberName] string name = null)
        {
            ICommand command;
            if (!_commands.TryGetValue(name, out command))
            {
                command = new RelayCommand(execute, canExecute ?? (x => true));
                _commands[name] = command;
            }
            return command;
        }

        private void SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
