using System.Windows.Input;
using Kies.MVVM;

namespace Kies.Plugin.MusicManager.ViewModel
{
    /// <summary>
    /// View model of the empty-library view: hands the library's add-files and add-folder
    /// commands to its two buttons.
    /// </summary>
    public class MusicDefaultViewVM : ViewModelBase
    {
        public ICommand AddFilesCommand { get; private set; }
        public ICommand AddFolderCommand { get; private set; }

        public MusicDefaultViewVM(ICommand addFilesCommand, ICommand addFolderCommand)
        {
            AddFilesCommand = addFilesCommand;
            AddFolderCommand = addFolderCommand;
        }
    }
}
