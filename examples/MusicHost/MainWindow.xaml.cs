/*
 * Hosts one MusicManager plug-in in a window that stands in for the real host, wiring its tree
 * node, playlists, view, main menu, player buttons, task aborts and basic tests to the plug-in's
 * calls. The constructor builds the plug-in on the host, selects it in the host's tree and loads
 * it before any binding is set up. Tree selection, key and drag events turn into playlist calls on
 * the plug-in. Drops on the content area go to the plug-in as messages. The Delete key and the
 * player buttons run the host's menu commands and player methods. Test results come back through
 * the host's BasicTestReported event.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using Kies.Host;
using Kies.Interface.Framework;
using Kies.Interface.Multimedia.MediaPlay;

namespace MusicHost
{
    /// <summary>
    /// The host's part: the plug-in tree, the main menu, the player line, the progress tasks, basic tests and the plug-in's view.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shared by the window and the plug-in; it is also the window's DataContext, so bindings
        /// read its tree, menu, player and tasks.
        /// </summary>
        private readonly PluginHost _host = new PluginHost();
        private readonly Kies.Plugin.MusicManager.MusicManager _plugin;
        private readonly ListCollectionView _menus;
        /// <summary>
        /// The point where the left button went down on the tree; PreviewMouseMove measures from it
        /// to decide when a drag starts.
        /// </summary>
        private Point _dragStart;
        /// <summary>
        /// Counts the tests started in this window; each new request gets the next value as its
        /// ActionID, starting at 1.
        /// </summary>
        private int _testCount;

        public MainWindow()
        {
            InitializeComponent();
            // The plug-in is told about the tree, loaded and marked selected before the window
            // binds to it, so its MainView and PlaylistList exist when they are read below.
            _plugin = new Kies.Plugin.MusicManager.MusicManager(_host);
            _host.PluginTree.GotoPlugin(_plugin);
            _plugin.LoadPlugin();
            _plugin.OnPluginTreeItemSelected(true);

            _repeat.ItemsSource = Enum.GetValues(typeof(RepeatTypeEnum));
            _testAction.ItemsSource = Enum.GetValues(typeof(BATAction));
            _testAction.SelectedIndex = 0;
            DataContext = _host;
            // The plug-in's own tree node binds to the plug-in itself; selecting it shows the
            // whole library.
            _node.DataContext = _plugin;
            _node.IsSelected = true;
            _content.Content = _plugin.MainView;
            // The main menu entries are grouped by their Menu property, and each group becomes one
            // top-level menu item.
            _menus = new ListCollectionView(_host.MainMenu.Entries);
            _menus.GroupDescriptions.Add(new PropertyGroupDescription("Menu"));
            _menu.ItemsSource = _menus.Groups;

            _tree.SelectedItemChanged += Tree_SelectedItemChanged;
            _host.PluginTree.SelectionRequested += PluginTree_SelectionRequested;
            // The report can come from another thread, so Dispatcher.Invoke runs the text update
            // on the window's thread.
            _host.BasicTestReported += response => Dispatcher.Invoke(() => _testResult.Text = response.ActionID + ": " + response.Parameter.ErrorCode);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The plug-in can veto closing, for example while work is still running; the window
            // then stays open and the plug-in stays loaded.
            if (!_plugin.IsReadyToClose())
            {
                e.Cancel = true;
                return;
            }
            _plugin.UnloadPlugin();
            base.OnClosing(e);
        }

        #region Plug-in tree

        // The plug-in's own node stands for the whole library (null playlist).
        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.OldValue != null)
            {
                // The old item is told it lost selection before the new one is told it gained it,
                // so the plug-in never has two playlists active at once.
                _plugin.OnPlaylistSelected(e.OldValue as IPluginPlaylist, false);
            }
            if (e.NewValue != null)
            {
                _plugin.OnPlaylistSelected(e.NewValue as IPluginPlaylist, true);
            }
        }

        private void PluginTree_SelectionRequested(IPlugin plugin, string playlistName)
        {
            // The node is expanded and laid out first, because ContainerFromItem only finds
            // containers that have already been generated.
            _node.IsExpanded = true;
            _node.UpdateLayout();
            // A null name selects the plug-in node itself; a name not in PlaylistList leaves item
            // null and the selection unchanged.
            TreeViewItem item = playlistName == null ? _node
                : _node.ItemContainerGenerator.ContainerFromItem(_plugin.PlaylistList.FirstOrDefault(p => p.Name == playlistName)) as TreeViewItem;
            if (item != null)
            {
                item.IsSelected = true;
            }
        }

        private void Tree_KeyDown(object sender, KeyEventArgs e)
        {
            IPluginPlaylist playlist = _tree.SelectedItem as IPluginPlaylist;
            // Delete only acts on a playlist; with the plug-in node selected the cast gives null
            // and nothing happens.
            if (e.Key == Key.Delete && playlist != null)
            {
                _plugin.OnDeletePlaylist(playlist);
            }
        }

        private void Tree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(_tree);
        }

        // A playlist dragged out of the tree carries its songs as files.
        private void Tree_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            IPluginPlaylist playlist = PlaylistAt(e.OriginalSource);
            Vector moved = e.GetPosition(_tree) - _dragStart;
            // The drag starts once the button is held and the X and Y moves together reach the
            // system's drag distance; a move of (3, 2) counts as 5.
            if (playlist == null || e.LeftButton != MouseButtonState.Pressed || Math.Abs(moved.X) + Math.Abs(moved.Y) < SystemParameters.MinimumHorizontalDragDistance)
            {
                return;
            }
            DragInfo info = new DragInfo();
            _plugin.OnStartDrag(info, playlist);
            // The plug-in fills info in OnStartDrag; an Effects of None means it refused, and no
            // drag begins.
            if (info.Effects != DragDropEffects.None)
            {
                DragDrop.DoDragDrop(_tree, new DataObject(DataFormats.FileDrop, info.Data), info.Effects);
            }
        }

        // Files, or songs dragged from the list, dropped on a playlist.
        private void Tree_Drag(object sender, DragEventArgs e)
        {
            IPluginPlaylist playlist = PlaylistAt(e.OriginalSource);
            // A list of songs dragged inside the app is passed as the IList; other data, such as
            // files from outside, is passed as the raw data object.
            DropInfo info = new DropInfo { Data = e.Data.GetData(typeof(IList)) ?? e.Data, IsDragging = e.RoutedEvent == DragOverEvent };
            // The same handler serves DragOver and Drop: DragOver only asks the plug-in for an
            // effect, and Drop makes it add the songs.
            if (playlist != null && info.IsDragging)
            {
                _plugin.OnDragOver(info, playlist);
            }
            else if (playlist != null)
            {
                _plugin.OnDrop(info, playlist);
            }
            // Marking the event handled keeps the tree from applying its own drag handling over
            // the plug-in's effect.
            e.Effects = info.Effects;
            e.Handled = true;
        }

        private static IPluginPlaylist PlaylistAt(object source)
        {
            FrameworkElement element = source as FrameworkElement;
            // DataContext is inherited, so any element inside a playlist's row resolves to that
            // playlist; the plug-in node's context is the plug-in and gives null.
            return element == null ? null : element.DataContext as IPluginPlaylist;
        }

        #endregion

        // Files dropped on the plug-in's view reach it as a plug-in message.
        private void Content_Drag(object sender, DragEventArgs e)
        {
            // DragOver and Drop both reach the plug-in through one call; IsDragging tells it which
            // one it is handling.
            DropInfo info = new DropInfo { Data = e.Data, IsDragging = e.RoutedEvent == DragOverEvent };
            _plugin.OnReceivePluginMessage(info);
            e.Effects = info.Effects;
            e.Handled = true;
        }

        // The Delete key runs the main menu's Delete entry (text boxes keep the key for themselves).
        private void Content_KeyDown(object sender, KeyEventArgs e)
        {
            // The entry is found by its SubMenu text matching the localized Delete string, so it
            // must use exactly that resource text.
            MenuEntry delete = _host.MainMenu.Entries.FirstOrDefault(m => m.SubMenu == Kies.Locale.Resources.Res.MNU_Delete);
            if (e.Key == Key.Delete && delete != null && delete.Command.CanExecute(null))
            {
                delete.Command.Execute(null);
                e.Handled = true;
            }
        }

        private void Player_Click(object sender, RoutedEventArgs e)
        {
            Player player = _host.Player;
            // The button's Content text selects the action; any text other than these five does
            // nothing.
            switch ((string)((Button)sender).Content)
            {
                case "Play":
                    player.Play();
                    break;
                case "Pause":
                    player.Pause();
                    break;
                case "Stop":
                    player.Stop();
                    break;
                case "Previous":
                    // Previous and Next only run when the player reports the button as enabled.
                    if (player.IsEnablePrevButton)
                    {
                        player.PlayPrev();
                    }
                    break;
                case "Next":
                    if (player.IsEnableNextButton)
                    {
                        player.PlayNext();
                    }
                    break;
            }
        }

        /// <summary>
        /// Each Abort button sits in a task's row, so its DataContext is that task.
        /// </summary>
        private void Abort_Click(object sender, RoutedEventArgs e)
        {
            ((ITaskProvider)((Button)sender).DataContext).Abort();
        }

        // A basic test as the host's test runner sends it: a path (file, or folder) and a playlist name.
        private void Test_Click(object sender, RoutedEventArgs e)
        {
            // The ActionID is the incremented counter, so the first test sends "1".
            ActionRequest request = new ActionRequest { ActionID = (++_testCount).ToString(), Action = (BATAction)_testAction.SelectedItem };
            request.Parameter.File = _testPath.Text;
            // Folder is set only when the path names an existing directory; File always carries
            // the typed text.
            request.Parameter.Folder = Directory.Exists(_testPath.Text) ? _testPath.Text : null;
            request.Parameter.Playlist = _testPlaylist.Text;
            // This line shows the test as running; BasicTestReported later replaces it with the
            // error code.
            _testResult.Text = request.ActionID + ": " + request.Action + "...";
            _plugin.DoBasicTest(request);
        }
    }
}
