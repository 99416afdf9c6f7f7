// Stand-in for the host's plug-in tree (IPluginTree): remembers the current plug-in and tells the host window to show it.
using System;
using Kies.Interface.Framework;

namespace Kies.Host
{
    public class PluginTree : IPluginTree
    {
        /// <summary>
        /// Raised with the plug-in and the playlist name (null for the plug-in's own node) to select in the tree.
        /// </summary>
        public event Action<IPlugin, string> SelectionRequested;

        public IPlugin CurrentPlugin { get; private set; }

        public void GotoPlugin(IPlugin plugin)
        {
            Select(plugin, null);
        }

        public void SelectPlaylist(IPlugin plugin, string playlistName)
        {
            Select(plugin, playlistName);
        }

        private void Select(IPlugin plugin, string playlistName)
        {
            CurrentPlugin = plugin;
            if (SelectionRequested != null)
            {
                SelectionRequested(plugin, playlistName);
            }
        }
    }
}
