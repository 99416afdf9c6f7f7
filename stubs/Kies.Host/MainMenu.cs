// Stand-in for the host's main menu (IMainMenu): keeps the entries plug-ins register, for the host window to show.
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Kies.Interface.Framework;

namespace Kies.Host
{
    public class MainMenu : IMainMenu
    {
        private readonly SynchronizationContext _ui = SynchronizationContext.Current;

        public MainMenu()
        {
            Entries = new ObservableCollection<MenuEntry>();
        }

        public ObservableCollection<MenuEntry> Entries { get; private set; }

        public void SetMenuCommand(string menu, string subMenu, ICommand command)
        {
            HostThread.Run(_ui, () =>
            {
                Remove(menu, subMenu);
                Entries.Add(new MenuEntry(menu, subMenu, command));
            });
        }

        public void UnSetMenuCommand(string menu, string subMenu)
        {
            HostThread.Run(_ui, () => Remove(menu, subMenu));
        }

        private void Remove(string menu, string subMenu)
        {
            MenuEntry entry = Entries.FirstOrDefault(e => e.Menu == menu && e.SubMenu == subMenu);
            if (entry != null)
            {
                Entries.Remove(entry);
            }
        }
    }

    public class MenuEntry
    {
        public MenuEntry(string menu, string subMenu, ICommand command)
        {
            Menu = menu;
            SubMenu = subMenu;
            Command = command;
        }

        public string Menu { get; private set; }
        public string SubMenu { get; private set; }
        public ICommand Command { get; private set; }
    }
}
