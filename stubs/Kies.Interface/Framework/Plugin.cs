// Stand-in for the host's plug-in contracts (Kies.Interface.Framework): what a plug-in offers the host and what the host calls on it.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Kies.Interface.MainUI;

namespace Kies.Interface.Framework
{
    public interface IPlugin
    {
        IPluginHost PluginHost { get; }
        string PluginName { get; }
        FrameworkElement MainView { get; }
        ContextMenu ContextMenu { get; }
        Dispatcher Dispatcher { get; }
        bool IsPluginTreeItemSelected { get; }
        string StatusBarMessage { get; set; }
        string PluginTreeIconPath { get; set; }
        string BatActionID { get; }

        void LoadPlugin();
        void UnloadPlugin();
        void OnPluginTreeItemSelected(bool isSelected);
        void DragOver(object dropInfo);
        void Drop(object dropInfo);
        bool OnReceivePluginMessage(object param);
        bool IsReadyToClose();
        bool DoBasicTest(ActionRequest request);
    }

    public interface IPluginPlaylist
    {
        string Name { get; }
        EPlaylistType PlaylistType { get; }
        object PlaylistProperty { get; set; }
        ContextMenu ContextMenu { get; }
    }

    public interface IPlaylistFramework
    {
        ObservableCollection<IPluginPlaylist> PlaylistList { get; }
        IPluginPlaylist SelectedPlaylist { get; set; }

        void OnPlaylistSelected(IPluginPlaylist playlist, bool isSelected);
        void OnDeletePlaylist(IPluginPlaylist playlist);
        void OnRenamePlaylist(IPluginPlaylist playlist, string newPlaylistName);
        void AddPlaylistItems(IPluginPlaylist playlist, string[] files);
        void OnDragOver(object dropInfo, IPluginPlaylist playlist);
        void OnDrop(object dropInfo, IPluginPlaylist playlist);
        void OnStartDrag(object dragInfo, IPluginPlaylist playlist);
    }

    public interface IPlayerControlFramework
    {
        IPlayerControl Player { get; }
    }

    public abstract class PluginBase : IPlugin
    {
        private ContextMenu _contextMenu;

        protected PluginBase(IPluginHost pluginHost)
        {
            PluginHost = pluginHost;
        }

        public IPluginHost PluginHost { get; private set; }
        public string PluginName { get; set; }
        public FrameworkElement MainView { get; set; }
        public bool IsPluginTreeItemSelected { get; private set; }
        public string StatusBarMessage { get; set; }
        public string PluginTreeIconPath { get; set; }
        public string BatActionID { get; set; }

        public ContextMenu ContextMenu
        {
            get
            {
                if (_contextMenu == null)
                {
                    _contextMenu = new ContextMenu();
                }
                return _contextMenu;
            }
        }

        public Dispatcher Dispatcher
        {
            get { return Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher; }
        }

        public virtual void LoadPlugin()
        {
        }

        public virtual void UnloadPlugin()
        {
        }

        public virtual void OnPluginTreeItemSelected(bool isSelected)
        {
            IsPluginTreeItemSelected = isSelected;
        }

        public abstract void DragOver(object dropInfo);
        public abstract void Drop(object dropInfo);

        public virtual bool OnReceivePluginMessage(object param)
        {
            return false;
        }

        public virtual bool IsReadyToClose()
        {
            return true;
        }

        public virtual bool DoBasicTest(ActionRequest request)
        {
            return Enum.IsDefined(typeof(BATAction), request.Action);
        }
    }
}
