/*
 * Extends the music manager view model with its context menus, keyboard shortcuts,
 * search-completion handling, a one-time default playlist and drag thumbnails.
 * InitPluginContextMenu fills the plugin's own menu and three playlist menus, then calls the base
 * setup. The shortcut command receives key events and drives the host player directly: open,
 * previous and next track, mute, five-second seeking and play/pause. After a background search
 * finishes, the result view is refreshed, the player gets the current playlist provider and the
 * pending-filter flag is cleared. GetThumbnail returns a row's album art bytes, or a default image
 * encoded as BMP.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GongSolutions.Wpf.DragDrop;
using Kies.Plugin.ContentsManagerLib;
using Kies.Interface;
using Kies.Interface.MainUI;
using Kies.Interface.Multimedia;
using Kies.Interface.Multimedia.MediaPlay;
using Kies.MVVM;
using System.Web;
using Kies.Plugin.MusicManager.Properties;
using Kies.UI.Controls;
using Kies.Locale.Resources;
using Kies.Interface.Util;
using Kies.Plugin.ContentsManager.Define;
using Kies.Plugin.Popup;

namespace Kies.Plugin.MusicManager
{
    public partial class MusicManagerVM : ContentsManagerBaseVM, IRichInfoArea
    {
        public override void InitPluginContextMenu()
        {
            // The plugin's context menu is made visible before its items are added; the two "new
            // playlist" entries go there.
            Plugin.ContextMenu.Visibility = Visibility.Visible;

            MenuItem SubNewPlaylistMI = new MenuItem();
            SubNewPlaylistMI.Header = Res.MNU_NewMusicPlaylist;
            SubNewPlaylistMI.Command = AddPlaylistCommand;

            MenuItem SubSmartPlaylistMI = new MenuItem();
            SubSmartPlaylistMI.Header = Res.MNU_NewSmartMusicPlaylist;
            SubSmartPlaylistMI.Command = MakeSmartPlaylistCommand;

            Plugin.ContextMenu.Items.Add(SubNewPlaylistMI);
            Plugin.ContextMenu.Items.Add(SubSmartPlaylistMI);

            MenuItem SubEditMI = new MenuItem();
            SubEditMI.Header = Res.MNU_Edit;
            SubEditMI.Command = EditSmartPlayListCommand;
            // The menu item passes itself as the command parameter, so the shared Edit, Delete and
            // Rename commands receive the item that was clicked.
            SubEditMI.CommandParameter = SubEditMI;

            MenuItem SubDeleteMI = new MenuItem();
            SubDeleteMI.Header = Res.MNU_Delete;
            SubDeleteMI.Command = DeletePlaylistCommand;
            SubDeleteMI.CommandParameter = SubDeleteMI;

            MenuItem SubEditNameMI = new MenuItem();
            SubEditNameMI.Header = Res.MNU_EditName;
            SubEditNameMI.Command = RenamePlaylistCommand;
            SubEditNameMI.CommandParameter = SubEditNameMI;

            MenuItem SubMoveMI = new MenuItem();
            SubMoveMI.Header = Res.MNU_TransferDevice;
            SubMoveMI.Command = TransferToDeviceMenuSelectByPlaylistCommand;

            Separator separtor = new Separator();

            // The smart playlist menu gets Edit, Delete, Rename, a separator, then Transfer to
            // device.
            SmartPlaylistContextMenu.Items.Add(SubEditMI);
            SmartPlaylistContextMenu.Items.Add(SubDeleteMI);
            SmartPlaylistContextMenu.Items.Add(SubEditNameMI);
            SmartPlaylistContextMenu.Items.Add(separtor);
            SmartPlaylistContextMenu.Items.Add(SubMoveMI);

            // New MenuItem and Separator instances are built for each playlist menu because a WPF
            // element can sit in only one Items collection; reusing the earlier ones would fail
            // when they are added again.
            SubDeleteMI = new MenuItem();
            SubDeleteMI.Header = Res.MNU_Delete;
            SubDeleteMI.Command = DeletePlaylistCommand;
            SubDeleteMI.CommandParameter = SubDeleteMI;

            SubEditNameMI = new MenuItem();
            SubEditNameMI.Header = Res.MNU_EditName;
            SubEditNameMI.Command = RenamePlaylistCommand;
            SubEditNameMI.CommandParameter = SubEditNameMI;

            SubMoveMI = new MenuItem();
            SubMoveMI.Header = Res.MNU_TransferDevice;
            SubMoveMI.Command = TransferToDeviceMenuSelectByPlaylistCommand;

            separtor = new Separator();           

            // The user playlist menu has the same entries as the smart one, but without Edit.
            UserPlaylistContextMenu.Items.Add(SubDeleteMI);
            UserPlaylistContextMenu.Items.Add(SubEditNameMI);
            UserPlaylistContextMenu.Items.Add(separtor);
            UserPlaylistContextMenu.Items.Add(SubMoveMI);

            SubEditMI = new MenuItem();
            SubEditMI.Header = Res.MNU_Edit;
            SubEditMI.Command = EditSmartPlayListCommand;
            SubEditMI.CommandParameter = SubEditMI;

            SubDeleteMI = new MenuItem();
            SubDeleteMI.Header = Res.MNU_Delete;
            SubDeleteMI.Command = DeletePlaylistCommand;
            SubDeleteMI.CommandParameter = SubDeleteMI;

            SubEditNameMI = new MenuItem();
            SubEditNameMI.Header = Res.MNU_EditName;
            SubEditNameMI.Command = RenamePlaylistCommand;
            SubEditNameMI.CommandParameter = SubEditNameMI;

            SubMoveMI = new MenuItem();
            SubMoveMI.Header = Res.MNU_TransferDevice;
            SubMoveMI.Command = TransferToDeviceMenuSelectByPlaylistCommand;

            separtor = new Separator();

            // The auto playlist menu has the same five entries as the smart playlist menu.
            AutoPlaylistContextMenu.Items.Add(SubEditMI);
            AutoPlaylistContextMenu.Items.Add(SubDeleteMI);
            AutoPlaylistContextMenu.Items.Add(SubEditNameMI);
            AutoPlaylistContextMenu.Items.Add(separtor);
            AutoPlaylistContextMenu.Items.Add(SubMoveMI);

            // The base class adds its entries after these, so the plugin items come first in each
            // menu.
            base.InitPluginContextMenu();

        }

        public override void ItemSelectionChangedCommand_Execute(object sender)
        {
            SelectionChangedEventArgs e = sender as SelectionChangedEventArgs;

            if (e != null)
            {
                // A SelectionChanged raised by a ComboBox inside the list bubbles up like a list
                // selection; it is marked handled and dropped so that it does not change the item
                // selection.
                if (e.OriginalSource is ComboBox)
                {
                    e.Handled = true;
                    return;
                }
            }

            // In thumbnail view, selection changes skip the base handling entirely.
            if (IsThumbnailViewSelected)
            {
                return;
            }

            base.ItemSelectionChangedCommand_Execute(sender);
        }

        public override void OnBgwSearchRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // In any view except Detail, the search filter is applied again and the player is
            // handed the current playlist provider, so playback follows the filtered list.
            if (MusicListView != MusicListView.Detail)
            {
                this.OnSearchTextChanged();

                Player.PlayListProvider = PlayListProvider;
            }

            // The "no result" view appears only in thumbnail view, and only when a search text is
            // set and the filtered view has zero rows; an empty search with an empty library keeps
            // it collapsed.
            if (MusicListView == MusicListView.Thumbnail && !string.IsNullOrEmpty(this.SearchText)
                && this.ItemsTable.DefaultView.Count == 0)
            {
                this.SearchNoResultViewVisibility = Visibility.Visible;
            }
            else
            {
                this.SearchNoResultViewVisibility = Visibility.Collapsed;
            }

            // Clearing this flag marks the pending filter as finished.
            _filterPendingFlag = false;
        }

        public override void SetDefaultPlayList()
        {
            // The MusicCreateAutoPlaylist setting makes this a one-time step: once it is true, the
            // method returns at once on every later call.
            if (Settings.Default.MusicCreateAutoPlaylist)
            {
                return;
            }

            var title = Res.MNU_RecentlyImportedMusic;
            // Playlists are keyed by title and content type, so an existing "recently imported"
            // playlist is kept and no duplicate is created.
            var pList = PlaylistTable.Rows.Find(new object[] { title, MyContentsType });
            if (pList == null)
            {
                SmartPlaylistProperty property = new SmartPlaylistProperty(title , MyContentsType , true);
                // The single condition matches music by registration date within this week;
                // IsCheckAndOrCondition is set on the property.
                SmartPlaylistInfo info = new SmartPlaylistInfo(SmartPlayCondition.RegistDate, ConditionCompare.ThisWeek, false, "21", "");
                property.SmartPlaylistConditionList.Add(info);
                property.IsCheckAndOrCondition = true;
                AddDefaultPlayList(property);
            }

            // The flag is saved even when the playlist already existed, so the lookup is not
            // repeated.
            Settings.Default.MusicCreateAutoPlaylist = true;
            Settings.Default.Save();
        }

        public void PreViewShortKeyCommand_Execute(object sender)
        {
            // The sender is expected to be the KeyEventArgs of the view's preview key event;
            // anything else is ignored.
            if (sender == null)
            {
                return;
            }

            KeyEventArgs e = sender as KeyEventArgs;
            if (e == null)
            {
                return;
            }

            // Keys typed into a LenTextBox are left for text entry, so shortcuts such as Space and
            // M do not fire while the user edits text.
            LenTextBox textBox = e.OriginalSource as LenTextBox;
            if (textBox != null)
            {
                return;
            }

            if (e != null)
            {
                // The shortcuts below are separate ifs, but each needs a different key or modifier
                // combination, so at most one runs per key press. None of them sets e.Handled.
                if (e.Key == Key.Return && Keyboard.Modifiers == ModifierKeys.None) // Enter
                {
                    OpenCommand_Execute(null);
                }

                if (e.Key == Key.Left && Keyboard.Modifiers == ModifierKeys.None)
                {
                    // Plain Left and Right do nothing in thumbnail view, where they move between
                    // items; the return leaves the whole method. In other views they skip tracks
                    // only while something is playing.
                    if (MusicListView == MusicListView.Thumbnail)
                    {
                        return;
                    }

                    if (Plugin.PluginHost.Player.IsPlaying)
                    {
                        Plugin.PluginHost.Player.PlayPrev();
                    }
                }

                if (e.Key == Key.Right && Keyboard.Modifiers == ModifierKeys.None)
                {
                    if (MusicListView == MusicListView.Thumbnail)
                    {
                        return;
                    }

                    if (Plugin.PluginHost.Player.IsPlaying)
                    {
                        Plugin.PluginHost.Player.PlayNext();
                    }
                }

                if (e.Key == Key.M && Keyboard.Modifiers == ModifierKeys.None)
                {
                    if (Plugin.PluginHost.Player.IsMute)
                    {
                        Plugin.PluginHost.Player.IsMute = false;
                    }
                    else
                    {
                        Plugin.PluginHost.Player.IsMute = true;
                    }

                }

                if (e.Key == Key.Right && Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control))
                {
                    // 500000 * 100 ticks is 50,000,000 × 100 ns, which is five seconds. If seeking
                    // five seconds ahead would pass the track's total length, playback moves to
                    // the next track instead. For example, at 3:58 of a 4:00 track it plays the
                    // next track, not a seek to 4:03.
                    if (Plugin.PluginHost.Player.Current + new TimeSpan(500000 * 100) > Plugin.PluginHost.Player.Total)
                    {
                        Plugin.PluginHost.Player.PlayNext();
                        return;
                    }

                    Plugin.PluginHost.Player.Seek(Plugin.PluginHost.Player.Current + new TimeSpan(500000 * 100));
                }

                if (e.Key == Key.Left && Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control))
                {
                    // Seeking back is clamped at zero. At 0:03 it seeks to 0:00; at 1:00 it seeks
                    // to 0:55.
                    if (Plugin.PluginHost.Player.Current < new TimeSpan(500000 * 100))
                    {
                        Plugin.PluginHost.Player.Seek(new TimeSpan(0));
                        return;
                    }

                    Plugin.PluginHost.Player.Seek(Plugin.PluginHost.Player.Current - new TimeSpan(500000 * 100));
                }

                if (e.Key == Key.Space && Keyboard.Modifiers == ModifierKeys.None)
                {
                    // Space cycles the player: Stop goes to Play, Play goes to Pause and Pause
                    // goes to Play. Any other play state is left unchanged.
                    if (Plugin.PluginHost.Player.CurrentPlayState == PlayStates.Stop)
                    {
                        Plugin.PluginHost.Player.Play();
                    }
                    else
                    {
                        if (Plugin.PluginHost.Player.CurrentPlayState == PlayStates.Play)
                        {
                            Plugin.PluginHost.Player.Pause();
                        }
                        else
                        {
                            if (Plugin.PluginHost.Player.CurrentPlayState == PlayStates.Pause)
                            {
                                Plugin.PluginHost.Player.Play();
                            }
                        }
                    }
                }
            }
        }

        protected override byte[] GetThumbnail(DataRowView row)
        {
            return GetThumbnail(row.Row);
        }

        protected override byte[] GetThumbnail(DataRow row)
        {
            if (row != null)
            {
                // Reading columns of a deleted or detached row throws in ADO.NET, so these rows
                // give no thumbnail.
                if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
                {
                    return null;
                }

                byte[] buffer = row["AlbumArt"] as byte[];
                string strImagePath = string.Empty;
                if (buffer == null)
                {
                    // The default image path is set only for the Music manager type.
                    if (Type == ManagerType.Music)
                    {
                        strImagePath = @"pack://application:,,,/Kies.Theme;component/Images/Basic/drag_image_music.png";
                    }
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    bitmapImage.UriSource = new Uri(strImagePath);
                    bitmapImage.EndInit();

                    // The fallback picture is loaded from its pack URI and encoded as BMP, so the
                    // caller always gets raw image bytes, whether from the AlbumArt column or from
                    // the default.
                    MemoryStream memoryStream = new MemoryStream();
                    BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bitmapImage.UriSource));
                    encoder.Save(memoryStream);
                    memoryStream.Flush();
                    buffer = memoryStream.ToArray();
                }
                return buffer;
            }
            return null;
        }

        public double RichInfoAreaWidth
        {
            // The rich info area width is forwarded from RichInfoViewWidth.
            get { return RichInfoViewWidth; }
        }

        /// <summary>
        /// Keeps the subscribers in _richInfoAreaWidthChanged.
        /// </summary>
        public event RichInfoAreaWidth RichInfoAreaWidthChanged
        {
            add { _richInfoAreaWidthChanged += value; }
            remove { _richInfoAreaWidthChanged -= value; }
        }

        #region ~PreViewShortKeyCommand

        public ICommand PreViewShortKeyCommand
        {
            get
            {
                // The command is created on first access and then reused; it can always execute,
                // and the shortcut handling happens in PreViewShortKeyCommand_Execute.
                if (_PreViewShortKeyCommand == null)
                    _PreViewShortKeyCommand = new RelayCommand(
                            PreViewShortKeyCommand_Execute,
                            (canexecute) =>
                            {
                                return true;
                            });

                return _PreViewShortKeyCommand;
            }
        }

        #endregion
    }


}
