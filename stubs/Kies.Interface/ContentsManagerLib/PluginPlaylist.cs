// Stand-in for the contents managers' playlist entry (Kies.Plugin.ContentsManagerLib): a playlist as the host's tree lists it, with its context menu.
using System.Windows.Controls;
using Kies.Interface.Framework;
using Kies.MVVM;

namespace Kies.Plugin.ContentsManagerLib
{
    public enum ManagerType
    {
        Music
    }

    public class PluginPlaylist : ViewModelBase, IPluginPlaylist
    {
        private string _name;

        public PluginPlaylist(string name, EPlaylistType playlistType, object playlistProperty, ContextMenu contextMenu)
        {
            _name = name;
            PlaylistType = playlistType;
            PlaylistProperty = playlistProperty;
            ContextMenu = contextMenu;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public EPlaylistType PlaylistType { get; private set; }
        public object PlaylistProperty { get; set; }
        public ContextMenu ContextMenu { get; private set; }
    }
}
