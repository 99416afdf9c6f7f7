// Stand-in for the host's shared contents-manager view model (Kies.Plugin.ContentsManagerLib.ContentsManagerBaseVM): adding and removing library items, file checks, drag and drop, automated tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GongSolutions.Wpf.DragDrop;
using Kies.Interface;
using Kies.Interface.Device;
using Kies.Interface.Framework;
using Kies.Interface.Multimedia;
using Kies.Locale.Resources;
using Kies.UI.Dialogs;

namespace Kies.Plugin.ContentsManagerLib
{
    public abstract partial class ContentsManagerBaseVM
    {
        private class WorkerParameter
        {
            public string[] Paths;
            public string LogFile;
            public ActionResponse Response;
            public ITaskProvider Task;
            public Dispatcher Dispatcher;
        }

        #region Adding

        public ICommand AddFilesCommand
        {
            get { return Command(x => AddFilesCommand_Executed()); }
        }

        public abstract void AddFilesCommand_Executed();

        public ICommand AddFolderCommand
        {
            get { return Command(AddFolderCommand_Execute); }
        }

        public void AddFolderCommand_Execute(object sender)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog { Description = "Add the music in this folder and its subfolders" })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    AddMediaItems(new[] { dialog.SelectedPath }, true, null);
                }
            }
        }

        public void AddMediaItems(string[] paths, bool showProgress, string logFilePath)
        {
            AddMediaItems(paths, showProgress, logFilePath, new ActionResponse());
        }

        // Folders are expanded to their media files; the files are added on a worker thread and logged to logFilePath.
        public void AddMediaItems(string[] paths, bool showProgress, string logFilePath, ActionResponse response)
        {
            IsAddItemWorking = true;
            ShowLoadingAnimation = true;
            StartWorker(AddMediaItemsWorker, AddMediaItemsWorkerThreadCompleted, new WorkerParameter
            {
                Paths = paths,
                LogFile = logFilePath,
                Response = response,
                Task = showProgress ? StartTask("Adding files to the library") : null
            });
        }

        public virtual void AddMediaItemsWorker(object addMediaItemsParameter)
        {
            WorkerParameter parameter = (WorkerParameter)addMediaItemsParameter;
            ForEachFile(parameter, ExpandFiles(parameter.Paths), f => MyContentsDB.ContentsDataTable.Rows.Find(f) != null || MyContentsDB.AddItem(f));
        }

        public virtual void AddMediaItemsWorkerThreadCompleted(ActionResponse response)
        {
            IsAddItemWorking = false;
            ShowLoadingAnimation = false;
            MyContentsDB.UpdateTable();
            // The view keeps its row filter (a group's in the detail view); its rows follow the table.
            Plugin.StatusBarMessage = GetRefreshedContentInfo(ItemsTable.DefaultView);
            IsNeedListViewRefresh = true;
            IsRefreshed = true;
            Sortupdate = true;
            EndBatTest(response);
        }

        // Rows added outside a batch (a batch refreshes once when it ends).
        public virtual void ItemsTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Add)
            {
                IsRefreshed = true;
                Plugin.StatusBarMessage = GetRefreshedContentInfo(ItemsTable.DefaultView);
            }
        }

        private List<string> ExpandFiles(IEnumerable<string> paths)
        {
            return paths.SelectMany(p => Directory.Exists(p) ? Directory.GetFiles(p, "*", SearchOption.AllDirectories) : new[] { p })
                .Where(f => File.Exists(f) && Plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(f) != EMediaType.FILE_UKNOWN)
                .ToList();
        }

        // Runs action on the UI thread (it changes bound tables) for each file, with progress, abort, result and log.
        private void ForEachFile(WorkerParameter parameter, IList<string> files, Func<string, bool> action)
        {
            List<string> log = new List<string>();
            int failed = 0;
            bool aborted = false;
            for (int i = 0; i < files.Count && !aborted; i++)
            {
                bool done = false;
                parameter.Dispatcher.Invoke(new Action(() => done = action(files[i])));
                failed += done ? 0 : 1;
                log.Add((done ? "OK " : "FAILED ") + files[i]);
                if (parameter.Task != null)
                {
                    parameter.Task.Current = (i + 1) * 100 / files.Count;
                    aborted = parameter.Task.IsAborted;
                }
            }
            parameter.Response.Parameter.ErrorCode = files.Count > 0 && failed == 0 && log.Count == files.Count ? BATErrorCode.BAT_TEST_SUCCEEDED : BATErrorCode.BAT_TEST_FAILED;
            if (!string.IsNullOrEmpty(parameter.LogFile))
            {
                File.AppendAllLines(parameter.LogFile, log);
            }
        }

        // work runs on a worker thread, completed on the UI thread.
        private void StartWorker(Action<object> work, Action<ActionResponse> completed, WorkerParameter parameter)
        {
            parameter.Dispatcher = Plugin.Dispatcher;
            Thread thread = new Thread(() =>
            {
                work(parameter);
                parameter.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (parameter.Task != null && !parameter.Task.IsAborted)
                    {
                        parameter.Task.Complete();
                    }
                    completed(parameter.Response);
                }));
            });
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion

        #region Removing

        public ICommand DeleteCommand
        {
            get { return Command(DeleteCommand_Execute, DeleteCommand_CanExecute); }
        }

        // A playlist (from the host's tree) is deleted; otherwise the selected songs leave the shown user playlist, or the library.
        public void DeleteCommand_Execute(object sender)
        {
            IPluginPlaylist playlist = sender as IPluginPlaylist;
            if (playlist != null)
            {
                DeletePlaylist(playlist);
                return;
            }
            string[] files = GetDropFiles(SelectedItems);
            string message = IsUserPlaylistSelected
                ? string.Format("Remove {0} song(s) from the playlist \"{1}\"?", files.Length, SelectedPlaylist.Name)
                : string.Format("Remove {0} song(s) from the library?", files.Length);
            if (files.Length == 0 || KiesMessageBox.Show(message, Res.MNU_Delete, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }
            if (IsUserPlaylistSelected)
            {
                MyContentsDB.DeletePlaylistItems(SelectedPlaylist.Name, files);
                SetProfitTable();
            }
            else
            {
                DeleteItems(files, new ActionResponse());
            }
        }

        public bool DeleteCommand_CanExecute(object sender)
        {
            return sender is IPluginPlaylist || SelectedItems.Count > 0;
        }

        private void DeleteItems(string[] files, ActionResponse response)
        {
            ShowLoadingAnimation = true;
            StartWorker(DeleteItemsWorker, DeleteItemsWorkerThreadCompleted, new WorkerParameter { Paths = files, Response = response, Task = StartTask("Removing files from the library") });
        }

        public virtual void DeleteItemsWorker(object deleteItemsParameter)
        {
            WorkerParameter parameter = (WorkerParameter)deleteItemsParameter;
            ForEachFile(parameter, parameter.Paths, DelMediaFile);
        }

        public virtual bool DelMediaFile(string filePath)
        {
            return MyContentsDB.DeleteItem(filePath);
        }

        public virtual void DeleteItemsWorkerThreadCompleted(ActionResponse response)
        {
            ShowLoadingAnimation = false;
            MyContentsDB.UpdateTable();
            SelectedItem = null;
            SelectedItems = new ArrayList();
            Plugin.StatusBarMessage = GetRefreshedContentInfo(ItemsTable.DefaultView);
            IsNeedListViewRefresh = true;
            IsRefreshed = true;
            EndBatTest(response);
        }

        #endregion

        #region Files and rows

        public string GetFilePath(DataRowView row)
        {
            return row != null ? GetFilePath(row.Row) : null;
        }

        public string GetFilePath(DataRow row)
        {
            return row != null && row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached ? row["FilePath"] as string : null;
        }

        // With showPopup a missing file can be located again by the user.
        public bool CheckFileExist(string filePath, bool showPopup = false)
        {
            string redirected;
            return File.Exists(filePath) || showPopup && filePath != null && RedirectFile(filePath, true, out redirected);
        }

        // Points the library row of a moved file at the file the user picks.
        public virtual bool RedirectFile(string filePath, bool showPopup, out string redirected)
        {
            redirected = null;
            if (showPopup && KiesMessageBox.Show(string.Format("The file cannot be found:\n{0}\n\nDo you want to locate it?", filePath), "File not found", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return false;
            }
            IOpenFileDialog dialog = Plugin.PluginHost.CommonDialog.OpenFileDlg;
            dialog.IsMultiSelect = false;
            dialog.SetFilter(EMediaType.FILE_AUDIO, EMediaType.FILE_AUDIO_SUPPORTED);
            if (!dialog.ShowDialog() || !MyContentsDB.SetDataRowValue(filePath, "FilePath", dialog.FileName))
            {
                return false;
            }
            redirected = dialog.FileName;
            RefreshDefaultView();
            return true;
        }

        public void SetDataRowValue(DataRowView row, string columnName, object newValue)
        {
            SetDataRowValue(GetFilePath(row), columnName, newValue);
        }

        public void SetDataRowValue(DataRow row, string columnName, object newValue)
        {
            SetDataRowValue(GetFilePath(row), columnName, newValue);
        }

        public virtual void SetDataRowValue(string filePath, string columnName, object newValue)
        {
            MyContentsDB.SetDataRowValue(filePath, columnName, newValue);
        }

        protected abstract byte[] GetThumbnail(DataRowView row);

        protected abstract byte[] GetThumbnail(DataRow row);

        // File paths from dropped files (IDataObject / string[]), rows, or lists of rows.
        private string[] GetDropFiles(object data)
        {
            IDataObject dataObject = data as IDataObject;
            if (dataObject != null)
            {
                data = dataObject.GetData(DataFormats.FileDrop);
            }
            IEnumerable items = data is string || data is DataRowView ? new[] { data } : data as IEnumerable;
            // Group tiles (rows without a FilePath) stand for their songs, the selected items.
            if (items != null && items.OfType<DataRowView>().Any(r => !r.Row.Table.Columns.Contains("FilePath")))
            {
                items = SelectedItems;
            }
            return items == null ? new string[0] : items.Cast<object>().Select(o => o as string ?? GetFilePath(o as DataRowView)).Where(f => f != null).ToArray();
        }

        #endregion

        #region Device

        public bool TransferToDeviceMenuMouseDownCommand_CanExecute(object sender)
        {
            return SelectedItems.Count > 0 && Plugin.PluginHost.IsDeviceConnected;
        }

        public ICommand TransferToDeviceMenuSelectByPlaylistCommand
        {
            get { return Command(x => TransferToDevice(GetPlaylistFiles(GetPlaylist(x))), x => GetPlaylist(x) != null && Plugin.PluginHost.IsDeviceConnected); }
        }

        private void TransferToDevice(string[] files)
        {
            if (!Plugin.PluginHost.TransferToDevice(files))
            {
                KiesMessageBox.Show("The songs could not be sent to the device.", "Transfer to device");
            }
        }

        // Files copied from a device were registered by the host: show them.
        protected virtual bool Callback_TransferToPC(CallbackInfo info)
        {
            RefreshDefaultView();
            IsRefreshed = true;
            return true;
        }

        #endregion

        #region Drag and drop

        public void DragOver(DropInfo dropInfo)
        {
            dropInfo.Effects = GetDropFiles(dropInfo.Data).Length > 0 ? DragDropEffects.Copy : DragDropEffects.None;
        }

        // Files dropped on the list join the library, and the shown user playlist.
        public void Drop(DropInfo dropInfo)
        {
            string[] files = GetDropFiles(dropInfo.Data);
            if (IsUserPlaylistSelected)
            {
                AddToPlaylist(SelectedPlaylist, files);
            }
            else if (files.Length > 0)
            {
                AddMediaItems(files, true, null);
            }
        }

        public void DragOver(DropInfo dropInfo, IPluginPlaylist playlist)
        {
            dropInfo.Effects = playlist != null && playlist.PlaylistType == EPlaylistType.User && GetDropFiles(dropInfo.Data).Length > 0 ? DragDropEffects.Copy : DragDropEffects.None;
        }

        public void Drop(DropInfo dropInfo, IPluginPlaylist playlist)
        {
            AddToPlaylist(playlist, GetDropFiles(dropInfo.Data));
        }

        // The selected songs, or all songs of the dragged playlist, travel as file paths.
        public void StartDrag(DragInfo dragInfo, IPluginPlaylist playlist)
        {
            string[] files = playlist == null ? GetDropFiles(SelectedItems) : GetPlaylistFiles(playlist);
            dragInfo.Data = files;
            dragInfo.Effects = files.Length > 0 ? DragDropEffects.Copy : DragDropEffects.None;
        }

        #endregion

        #region Automated basic tests

        public void BAT_AddList(string playlistName, ActionResponse response)
        {
            RunBatTest(response, () => AddPlaylist(playlistName, EPlaylistType.User, null) != null);
        }

        public void BAT_AddToList(string playlistName, string file, ActionResponse response)
        {
            RunBatTest(response, () => AddToPlaylist(FindPlaylist(playlistName), new[] { file }));
        }

        public void BAT_AddAllToList(string playlistName, ActionResponse response)
        {
            RunBatTest(response, () => AddToPlaylist(FindPlaylist(playlistName), MyContentsDB.ContentsDataTable.Rows.Cast<DataRow>().Select(GetFilePath).ToArray()));
        }

        public void BAT_DeleteList(string playlistName, ActionResponse response)
        {
            RunBatTest(response, () => FindPlaylist(playlistName) != null && DeletePlaylist(FindPlaylist(playlistName)));
        }

        public void BAT_Delete(ActionRequest request, ActionResponse response)
        {
            string[] files = (request.Parameter.FileList ?? new List<string>()).Concat(new[] { request.Parameter.File }).Where(f => !string.IsNullOrEmpty(f)).ToArray();
            DeleteItems(files, response);
        }

        public void BAT_DeleteAll(ActionRequest request, ActionResponse response)
        {
            DeleteItems(MyContentsDB.ContentsDataTable.Rows.Cast<DataRow>().Select(GetFilePath).ToArray(), response);
        }

        // The test may come from any thread; playlists are bound to the host's tree, so the action runs on the UI thread.
        private void RunBatTest(ActionResponse response, Func<bool> action)
        {
            Plugin.Dispatcher.Invoke(new Action(() =>
            {
                response.Parameter.ErrorCode = action() ? BATErrorCode.BAT_TEST_SUCCEEDED : BATErrorCode.BAT_TEST_FAILED;
                EndBatTest(response);
            }));
        }

        // Reports the result of the running test (Plugin.BatActionID) to the host once.
        public void EndBatTest(ActionResponse response)
        {
            if (string.IsNullOrEmpty(Plugin.BatActionID))
            {
                return;
            }
            response.ActionID = Plugin.BatActionID;
            ((PluginBase)Plugin).BatActionID = null;
            Plugin.PluginHost.ReportBasicTestResult(response);
        }

        #endregion
    }
}
