// Stand-in for the host's shared contents-manager view model (Kies.Plugin.ContentsManagerLib.ContentsManagerBaseVM): user, smart and auto playlists, and iTunes / Windows Media Player imports.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Kies.Interface.Database;
using Kies.Interface.Framework;
using Kies.Locale.Resources;
using Kies.Plugin.ContentsManager.Define;
using Kies.UI.Dialogs;

namespace Kies.Plugin.ContentsManagerLib
{
    public abstract partial class ContentsManagerBaseVM
    {
        private ObservableCollection<IPluginPlaylist> PlaylistList
        {
            get { return ((IPlaylistFramework)Plugin).PlaylistList; }
        }

        #region Loading and selecting

        // The host's tree lists the plug-in's PlaylistList: it is filled from the database's playlists of this contents type.
        public virtual void InitializePlayList()
        {
            PlaylistList.Clear();
            foreach (DataRow row in PlaylistTable.Rows)
            {
                if (Convert.ToInt32(row["ContentsType"]) == (int)MyContentsType)
                {
                    PlaylistList.Add(NewPlaylist((string)row["Title"], (EPlaylistType)Convert.ToInt32(row["PlaylistType"])));
                }
            }
            SetDefaultPlayList();
        }

        public abstract void SetDefaultPlayList();

        public void AddDefaultPlayList(SmartPlaylistProperty property)
        {
            AddPlaylist(property.Title, property.PlaylistType, property);
        }

        // null selects the whole library.
        public virtual void OnPlaylistSelected(IPluginPlaylist playlist, bool isSelected)
        {
            if (isSelected)
            {
                SelectedPlaylist = playlist;
                SelectedItem = null;
                SelectedItems = new ArrayList();
                SetProfitTable();
            }
        }

        // Fills ItemsTable with the selected playlist's rows: the library filtered and sorted by a smart playlist's conditions,
        // the database's limited copy when it keeps only some songs, a user playlist's own rows, or the whole library.
        public virtual void SetProfitTable()
        {
            IPluginPlaylist playlist = SelectedPlaylist;
            SmartPlaylistProperty property = playlist == null || playlist.PlaylistType == EPlaylistType.User ? null : MyContentsDB.GetSmartPlaylistProperty(playlist.Name);
            int total = 0;
            ItemsTable = playlist == null || property != null && !property.IsCheckLimit ? MyContentsDB.ContentsDataTable
                : property == null ? MyContentsDB.GetPlaylistTable(playlist.Name)
                : ((IMusicDB)MyContentsDB).GetSmartPlaylistTable(playlist.Name, ref total);
            DefaultRowFilter = property != null ? property.GetSmartPlaylistFilter() : string.Empty;
            ItemsTable.DefaultView.Sort = property != null ? property.GetSmartPlaylistOrder() : string.Empty;
            if (property != null)
            {
                property.LimitedItemCount = total;
                playlist.PlaylistProperty = property;
            }
            OnSearchTextChanged();
        }

        #endregion

        #region Commands

        public ICommand AddPlaylistCommand
        {
            get { return Command(AddPlaylistCommand_Execute); }
        }

        public ICommand AddMusicPlaylistCommand
        {
            get { return AddPlaylistCommand; }
        }

        public void AddPlaylistCommand_Execute(object sender)
        {
            string name = UniqueName(NewPlaylistName ?? "New playlist");
            if (PlaylistDialog.Show("New playlist", ref name, null))
            {
                SelectNew(AddPlaylist(name, EPlaylistType.User, null), name);
            }
        }

        public ICommand MakeSmartPlaylistCommand
        {
            get { return Command(MakeSmartPlaylistCommand_Execute); }
        }

        public void MakeSmartPlaylistCommand_Execute(object sender)
        {
            string name = UniqueName("New smart playlist");
            SmartPlaylistProperty property = new SmartPlaylistProperty(name, MyContentsType, false);
            property.SmartPlaylistConditionList.Add(new SmartPlaylistInfo(SmartPlayCondition.Title, ConditionCompare.Contains, false, string.Empty, string.Empty));
            if (PlaylistDialog.Show("New smart playlist", ref name, property))
            {
                property.Title = name;
                SelectNew(AddPlaylist(name, EPlaylistType.Smart, property), name);
            }
        }

        public ICommand EditSmartPlayListCommand
        {
            get { return Command(EditSmartPlayListCommand_Execute); }
        }

        // sender: the menu item of the playlist's context menu (or the playlist).
        public virtual void EditSmartPlayListCommand_Execute(object sender)
        {
            IPluginPlaylist playlist = GetPlaylist(sender);
            SmartPlaylistProperty property = playlist != null && playlist.PlaylistType != EPlaylistType.User ? MyContentsDB.GetSmartPlaylistProperty(playlist.Name) : null;
            string name = null;
            if (property != null && PlaylistDialog.Show("Edit smart playlist", ref name, property) && MyContentsDB.AddSmartPlaylist(property))
            {
                playlist.PlaylistProperty = property;
                if (playlist == SelectedPlaylist)
                {
                    SetProfitTable();
                }
            }
        }

        public ICommand DeletePlaylistCommand
        {
            get { return Command(DeletePlaylistCommand_Execute); }
        }

        public void DeletePlaylistCommand_Execute(object sender)
        {
            IPluginPlaylist playlist = GetPlaylist(sender);
            if (playlist != null && KiesMessageBox.Show(string.Format("Delete the playlist \"{0}\"?", playlist.Name), Res.MNU_Delete, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                DeletePlaylist(playlist);
            }
        }

        public ICommand RenamePlaylistCommand
        {
            get { return Command(RenamePlaylistCommand_Execute); }
        }

        public void RenamePlaylistCommand_Execute(object sender)
        {
            PluginPlaylist playlist = GetPlaylist(sender) as PluginPlaylist;
            string name = playlist != null ? playlist.Name : null;
            if (name == null || !PlaylistDialog.Show("Rename playlist", ref name, null) || name == playlist.Name)
            {
                return;
            }
            if (PlaylistExists(name) || !MyContentsDB.RenamePlaylist(playlist.Name, name))
            {
                KiesMessageBox.Show(string.Format("The playlist cannot be named \"{0}\".", name), "Rename playlist");
                return;
            }
            playlist.Name = name;
            if (playlist == SelectedPlaylist)
            {
                SetProfitTable();
            }
        }

        public ICommand ImportItunesPlayListCommand
        {
            get { return Command(ImportItunesPlayListCommand_Execute); }
        }

        // An iTunes Library XML file: each of its own playlists becomes a user playlist.
        public void ImportItunesPlayListCommand_Execute(object sender)
        {
            string file = AskFile("iTunes Library (*.xml)|*.xml");
            if (file == null)
            {
                return;
            }
            Dictionary<string, XElement> library = PlistDict(XDocument.Load(file).Root.Element("dict"));
            Dictionary<string, XElement> tracks = PlistDict(library["Tracks"]);
            int count = 0;
            foreach (Dictionary<string, XElement> playlist in library["Playlists"].Elements("dict").Select(PlistDict))
            {
                if (playlist.ContainsKey("Master") || playlist.ContainsKey("Distinguished Kind") || !playlist.ContainsKey("Playlist Items"))
                {
                    continue;
                }
                string[] files = playlist["Playlist Items"].Elements("dict").Select(i => PlistDict(i)["Track ID"].Value)
                    .Where(tracks.ContainsKey).Select(id => PlistDict(tracks[id])).Where(t => t.ContainsKey("Location"))
                    .Select(t => new Uri(t["Location"].Value.Replace("file://localhost/", "file:///")).LocalPath).ToArray();
                count += ImportPlaylist(playlist["Name"].Value, files) ? 1 : 0;
            }
            KiesMessageBox.Show(string.Format("{0} playlist(s) imported.", count), "iTunes");
        }

        public ICommand ImportWMPPlayListCommand
        {
            get { return Command(ImportWMPPlayListCommand_Execute); }
        }

        // A Windows Media Player .wpl file: its media (relative to the file) become a user playlist named by its title.
        public void ImportWMPPlayListCommand_Execute(object sender)
        {
            string file = AskFile("Windows Media Player playlist (*.wpl)|*.wpl");
            if (file == null)
            {
                return;
            }
            XDocument playlist = XDocument.Load(file);
            string[] files = playlist.Descendants("media").Select(m => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), (string)m.Attribute("src")))).ToArray();
            string title = playlist.Descendants("title").Select(t => t.Value).FirstOrDefault(t => t.Trim().Length > 0) ?? Path.GetFileNameWithoutExtension(file);
            if (!ImportPlaylist(title, files))
            {
                KiesMessageBox.Show("The playlist could not be imported.", "Windows Media Player");
            }
        }

        #endregion

        #region Helpers

        // Adds files to a user playlist; files not yet in the library are added to it first.
        public bool AddToPlaylist(IPluginPlaylist playlist, string[] files)
        {
            if (playlist == null || playlist.PlaylistType != EPlaylistType.User)
            {
                return false;
            }
            string[] items = ExpandFiles(files).Where(f => MyContentsDB.ContentsDataTable.Rows.Find(f) != null || MyContentsDB.AddItem(f)).ToArray();
            bool added = items.Length > 0 && MyContentsDB.AddPlaylistItems(playlist.Name, items);
            if (added && playlist == SelectedPlaylist)
            {
                SetProfitTable();
            }
            return added;
        }

        public PluginPlaylist AddPlaylist(string name, EPlaylistType type, SmartPlaylistProperty property)
        {
            if (string.IsNullOrWhiteSpace(name) || PlaylistExists(name)
                || !(property == null ? MyContentsDB.AddPlaylist(name, type) : MyContentsDB.AddSmartPlaylist(property)))
            {
                return null;
            }
            PluginPlaylist playlist = NewPlaylist(name, type);
            PlaylistList.Add(playlist);
            return playlist;
        }

        private PluginPlaylist NewPlaylist(string name, EPlaylistType type)
        {
            return new PluginPlaylist(name, type, type == EPlaylistType.User ? null : MyContentsDB.GetSmartPlaylistProperty(name),
                type == EPlaylistType.User ? UserPlaylistContextMenu : type == EPlaylistType.Smart ? SmartPlaylistContextMenu : AutoPlaylistContextMenu);
        }

        private void SelectNew(PluginPlaylist playlist, string name)
        {
            if (playlist == null)
            {
                KiesMessageBox.Show(string.Format("The playlist \"{0}\" could not be made; is the name in use?", name), "Playlist");
                return;
            }
            Plugin.PluginHost.PluginTree.SelectPlaylist(Plugin, name);
        }

        // The library is shown first, so leaving the playlist still finds it in the database.
        private bool DeletePlaylist(IPluginPlaylist playlist)
        {
            if (playlist == SelectedPlaylist)
            {
                Plugin.PluginHost.PluginTree.GotoPlugin(Plugin);
                OnPlaylistSelected(null, true);
            }
            if (!MyContentsDB.DeletePlaylist(playlist.Name))
            {
                return false;
            }
            PlaylistList.Remove(playlist);
            return true;
        }

        private IPluginPlaylist FindPlaylist(string name)
        {
            return PlaylistList.FirstOrDefault(p => p.Name == name);
        }

        private bool PlaylistExists(string name)
        {
            return PlaylistTable.Rows.Find(new object[] { name, MyContentsType }) != null;
        }

        private string UniqueName(string name)
        {
            string unique = name;
            for (int i = 2; PlaylistExists(unique); i++)
            {
                unique = string.Format("{0} ({1})", name, i);
            }
            return unique;
        }

        // The playlist a context-menu item was opened on (the menu's target shows the playlist), or the shown one.
        private IPluginPlaylist GetPlaylist(object sender)
        {
            MenuItem item = sender as MenuItem;
            ContextMenu menu = item != null ? item.Parent as ContextMenu : null;
            FrameworkElement target = menu != null ? menu.PlacementTarget as FrameworkElement : null;
            return sender as IPluginPlaylist ?? (target != null ? target.DataContext as IPluginPlaylist : null) ?? SelectedPlaylist;
        }

        private string[] GetPlaylistFiles(IPluginPlaylist playlist)
        {
            SmartPlaylistProperty property = playlist.PlaylistType == EPlaylistType.User ? null : MyContentsDB.GetSmartPlaylistProperty(playlist.Name);
            IEnumerable<DataRow> rows = property == null ? MyContentsDB.GetPlaylistTable(playlist.Name).Select()
                : MyContentsDB.ContentsDataTable.Select(property.GetSmartPlaylistFilter(), property.GetSmartPlaylistOrder()).Take(property.IsCheckLimit ? property.LimitCount : int.MaxValue);
            return rows.Select(GetFilePath).ToArray();
        }

        private bool ImportPlaylist(string name, string[] files)
        {
            PluginPlaylist playlist = AddPlaylist(UniqueName(name), EPlaylistType.User, null);
            return playlist != null && AddToPlaylist(playlist, files);
        }

        private static string AskFile(string filter)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { Filter = filter };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        // A plist <dict>: each <key> with the element after it.
        private static Dictionary<string, XElement> PlistDict(XElement dict)
        {
            return dict.Elements("key").ToDictionary(k => k.Value, k => k.ElementsAfterSelf().First());
        }

        #endregion
    }
}
