/*
 * Acts as the host-facing entry point of the music section: it builds the view model and view,
 * binds them, and gives the view the host's lyrics-availability flag and metadata manager. Host
 * callbacks for loading, unloading, tree and playlist selection, playlist deletion, adding items,
 * drag and drop, plugin messages and scripted test actions are forwarded to MusicManagerVM, and
 * most of them first check that it is not null. Drag-and-drop data arrives either through direct
 * calls or as a DropInfo plugin message, which is routed by its IsDragging flag. Before closing,
 * the view's column headers and widths are written to the application settings.
 */
using System;
using System.Windows;
using Kies.Interface.Framework;
using Kies.Interface.MainUI;
using System.Collections.ObjectModel;
using Kies.Locale.Resources;
using GongSolutions.Wpf.DragDrop;

namespace Kies.Plugin.MusicManager
{
    public class MusicManager : PluginBase, IPlaylistFramework, IPlayerControlFramework
    {
        /// <summary>
        /// Backing store for PlaylistList; if it is null when the property is read, a new empty
        /// collection is created.
        /// </summary>
        public ObservableCollection<IPluginPlaylist> _playlistList;
        public IPlayerControl Player
        {
            get
            {
                // Gives null when there is no plugin host instead of throwing.
                return PluginHost==null? null: PluginHost.Player;
            }
        }
        public ObservableCollection<IPluginPlaylist> PlaylistList
        {
            get 
            {
                // Created on first read; later reads return the same instance, so bindings on it
                // see every later change.
                if (_playlistList == null)
                {
                    _playlistList = new ObservableCollection<IPluginPlaylist>();
                }
                return _playlistList;
            }
        }

        public IPluginPlaylist SelectedPlaylist { get; set; }

        public MusicManagerVM MusicManagerVM { get; set; }
        /// <summary>
        /// The view model is created before the view so that DataContext is set to a non-null
        /// object.
        /// </summary>
        public MusicManager(IPluginHost pluginHost): base(pluginHost)
        {
            PluginName = Res.MNU_Music;
            MusicManagerVM = new MusicManagerVM(this);
            MainView = new MusicManagerView();
            MainView.DataContext = MusicManagerVM;

            MusicManagerView musicManagerView = MainView as MusicManagerView;
            if (musicManagerView != null)
            {
                // The same view setup is repeated in LoadPlugin; both copies must change together.
                musicManagerView.IsLyricsServiceAvailable = PluginHost.LyricsHelper.IsLyricsServiceAvailable;
                musicManagerView.IMetadataManager = PluginHost.MetadataManager;
            }
        }

        /// <summary>
        /// Rebuilds the view only when MainView is null, and reuses the existing view model so its
        /// state carries over.
        /// </summary>
        public override void LoadPlugin()
        {
            if (MainView == null)
            {
                MainView = new MusicManagerView();
                MainView.DataContext = MusicManagerVM;

                MusicManagerView musicManagerView = MainView as MusicManagerView;
                if (musicManagerView != null)
                {
                    musicManagerView.IsLyricsServiceAvailable = PluginHost.LyricsHelper.IsLyricsServiceAvailable;
                    musicManagerView.IMetadataManager = PluginHost.MetadataManager;
                }
            }

            if (MusicManagerVM != null)
            {
                MusicManagerVM.OnPluginLoaded();
            }

            // Please call LoadPlugin() method of the base(PluginBase) in the last.
            base.LoadPlugin();
        }

        /// <summary>
        /// The view model cleans up before the base class runs its own unload.
        /// </summary>
        public override void UnloadPlugin()
        {
            if (MusicManagerVM != null)
            {
                MusicManagerVM.UnloadPlugin();
            }

            base.UnloadPlugin();
        }

        /// <summary>
        /// Here the base class handles selection before the view model, the reverse of the order in
        /// LoadPlugin.
        /// </summary>
        public override void OnPluginTreeItemSelected(bool isSelected)
        {            
            base.OnPluginTreeItemSelected(isSelected);

            if (MusicManagerVM != null)
            {
                MusicManagerVM.OnPluginTreeItemSelected(isSelected);
            }
        }

        public void OnPlaylistSelected(IPluginPlaylist playlist, bool isSelected)
        {
            if (MusicManagerVM == null)
            {
                return;
            }

            MusicManagerVM.OnPlaylistSelected(playlist, isSelected);            
        }

        public void OnDeletePlaylist(IPluginPlaylist playlist)
        {
            if (MusicManagerVM != null)
            {
                MusicManagerVM.DeleteCommand_Execute(playlist);
            }
        }

        public void OnRenamePlaylist(IPluginPlaylist playlist, string newPlaylistName) 
        { 
        }

        public void AddPlaylistItems(IPluginPlaylist playlist, string[] files)
        {
            if (MusicManagerVM != null)
            {
                MusicManagerVM.AddToPlaylist(playlist, files);
            }
        }
        /// <summary>
        /// Anything other than a DropInfo, including null, is ignored.
        /// </summary>
        public override void DragOver(object dropInfo)
        {
            if (dropInfo is DropInfo && MusicManagerVM != null)
            {
                MusicManagerVM.DragOver(dropInfo as DropInfo);
            }
        }
        public override void Drop(object dropInfo)
        {
            if (dropInfo is DropInfo && MusicManagerVM != null)
            {
                MusicManagerVM.Drop(dropInfo as DropInfo);
            }
        }

        /// <summary>
        /// Unlike DragOver and Drop, these variants pass the target playlist on to the view model.
        /// </summary>
        public void OnDragOver(object dropInfo, IPluginPlaylist playlist)
        {
            DropInfo drop = dropInfo as DropInfo;
            if (drop != null && MusicManagerVM != null)
            {
                MusicManagerVM.DragOver(drop, playlist);
            }
        }
        public void OnDrop(object dropInfo, IPluginPlaylist playlist)
        {
            DropInfo drop = dropInfo as DropInfo;
            if (drop != null && MusicManagerVM != null)
            {
                MusicManagerVM.Drop(drop, playlist);
            }
        }

        public void OnStartDrag(object dragInfo, IPluginPlaylist playlist)
        {
            DragInfo drag = dragInfo as DragInfo;
            if (drag != null && MusicManagerVM != null)
            {
                MusicManagerVM.StartDrag(drag, playlist);
            }
        }

        /// <summary>
        /// A DropInfo message with IsDragging true goes to DragOver and otherwise to Drop; either
        /// way it counts as handled and the base class never sees it. Any other parameter is passed
        /// to the base implementation.
        /// </summary>
        public override bool OnReceivePluginMessage(object param)
        {
            if (param != null && param is DropInfo)
            {
                if ((param as DropInfo).IsDragging)
                {
                    DragOver(param);
                }
                else
                {
                    Drop(param);
                }
                return true;
            }
            return base.OnReceivePluginMessage(param);
        }

        /// <summary>
        /// The column layout is saved only when the MusicColumnHeader setting already exists; both
        /// lists are cleared and rebuilt from MusicManagerView.view's columns.
        /// </summary>
        public override bool IsReadyToClose()
        {
            if (Properties.Settings.Default.MusicColumnHeader != null)
            {
                Properties.Settings.Default.MusicColumnHeaderSize.Clear();
                Properties.Settings.Default.MusicColumnHeader.Clear();

                foreach (var column in MusicManagerView.view.Columns)
                {
                    if (column != null && column.Header != null)
                    {
                        MusicManagerView musicManagerView = MainView as MusicManagerView;
                        if (musicManagerView != null)
                        {
                            // The shown header text is turned back into a resource name, so the
                            // saved layout does not depend on the current display language.
                            Properties.Settings.Default.MusicColumnHeader.Add(musicManagerView.GetResourceName(column.Header.ToString()));
                            if (column.Width != double.NaN)
                            {
                                Properties.Settings.Default.MusicColumnHeaderSize.Add(column.Width);
                            }
                        }
                    }
                }

                // A failed save is logged with the method name as a prefix and does not stop the
                // close; the result still comes from the base class.
                try
                {
                    Properties.Settings.Default.Save();
                }
                catch (System.Exception e)
                {
                    PluginHost.KiesLogger.Log("[MusicManager.IsReadyToClose()] " + e.Message);
                }
            }

            return base.IsReadyToClose();
        }


        /// <summary>
        /// Carries out one scripted test action, chosen by request.Action, and stores its ActionID
        /// first. The view model methods write their outcome into the response object, and the
        /// return value always comes from base.DoBasicTest.
        /// </summary>
        public override bool DoBasicTest(ActionRequest request)
        {
            BatActionID = request.ActionID;

            ActionResponse response = new ActionResponse();

            if (MusicManagerVM != null)
            {
                if (request.Action == BATAction.ADDITEM)
                {
                    // Sources are checked in this order: Folder, then FileList, then File. For
                    // example, if Folder is "music" and File is "a.mp3", only the folder is added.
                    string[] pathList = null;

                    if (!string.IsNullOrEmpty(request.Parameter.Folder))
                    {
                        pathList = new string[1];
                        pathList[0] = request.Parameter.Folder;
                    }
                    else if (request.Parameter.FileList != null && request.Parameter.FileList.Count > 0)
                    {
                        // Copies the list into an array of its exact size; index moves forward one
                        // slot per item.
                        pathList = new string[request.Parameter.FileList.Count]; 
                        
                        int index = 0;
                        foreach (var item in request.Parameter.FileList)
                        {
                            pathList[index] = item;
                            index += 1;
                        }
                    }
                    else if (!string.IsNullOrEmpty(request.Parameter.File))
                    {
                        pathList = new string[1];
                        pathList[0] = request.Parameter.File;
                    }

                    // If none of the three sources is set, nothing is added and the response stays
                    // as created.
                    if (pathList != null && pathList.Length > 0)
                    {
                        MusicManagerVM.AddMediaItems(pathList, true, request.Parameter.LogFilePath, response);
                    }
                }

                else if (request.Action == BATAction.CREATEPLAYLIST)
                {
                    MusicManagerVM.BAT_AddList(request.Parameter.Playlist, response);
                }

                else if (request.Action == BATAction.ADDITEMTOPLAYLIST)
                {
                    MusicManagerVM.BAT_AddToList(request.Parameter.Playlist, request.Parameter.File, response);
                }

                else if (request.Action == BATAction.ADDITEMTOPLAYLIST_ALL)
                {
                    MusicManagerVM.BAT_AddAllToList(request.Parameter.Playlist, response);
                }               

                else if (request.Action == BATAction.REMOVEALLITEM_PLAYLIST)
                {
                    // This action alone runs synchronously on the application's UI dispatcher and
                    // blocks until it finishes; the others run on the calling thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => MusicManagerVM.BAT_DeleteList(request.Parameter.Playlist, response)));
                }

                else if (request.Action == BATAction.MUSIC_PLAY)
                {
                    MusicManagerVM.BATMusicPlay(request.Parameter.File, response);
                }
                else if (request.Action == BATAction.MUSIC_STOP)
                {
                    MusicManagerVM.BATMusicStop();
                }

                else if (request.Action == BATAction.REMOVEITEM)
                {
                    MusicManagerVM.BAT_Delete(request, response);
                }

                else if (request.Action == BATAction.REMOVEALLITEM)
                {
                    MusicManagerVM.BAT_DeleteAll(request, response);
                }

                else if (request.Action == BATAction.SHOW_DUPLICATE_LIST)
                {
                    // The command is run directly with a null parameter, just as a button with no
                    // parameter would run it.
                    MusicManagerVM.ShowDuplicateItemsCommand_Execute(null);
                }

                else if (request.Action == BATAction.SHOW_ALLITEM_LIST)
                {
                    MusicManagerVM.ShowAllItemsCommand_Execute(null);
                }                
            }

            return base.DoBasicTest(request);
        }
    }
}
