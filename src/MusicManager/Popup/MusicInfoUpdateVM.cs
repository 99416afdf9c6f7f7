/*
 * Holds the popup's auto-update choice and two commands that the view binds to its buttons. Each
 * command sets the MusicInfoUpdate control's DialogResult before closing it, so whoever handles
 * Closed can read the result.
 */
using System.Windows.Input;
using Kies.MVVM;

namespace Kies.Plugin.MusicManager.Popup
{
    /// <summary>
    /// Asks whether the music info is picked by hand or updated automatically; OK and Cancel close
    /// the popup given as the command parameter with the matching result.
    /// </summary>
    public class MusicInfoUpdateVM : ViewModelBase
    {
        bool _isAutoChecked;
        public bool IsAutoChecked
        {
            get { return _isAutoChecked; }
            set
            {
                _isAutoChecked = value;
                OnPropertyChanged("IsAutoChecked");
            }
        }

        #region OKCommand
        RelayCommand _OKCommand;
        public ICommand OKCommand
        {
            get
            {
                // The command is built once, on first read, and is always allowed to run.
                if (_OKCommand == null)
                    _OKCommand = new RelayCommand(OKCommand_Execute, (canexecute) => { return true; });
                return _OKCommand;
            }
        }

        public void OKCommand_Execute(object sender)
        {
            // The command parameter must be the MusicInfoUpdate control itself; any other object,
            // or null, leaves the popup open.
            MusicInfoUpdate content = sender as MusicInfoUpdate;
            if (content != null)
            {
                // DialogResult is set before Close so that a Closed handler already sees true.
                content.DialogResult = true;
                content.Close();
            }
        }
        #endregion

        #region CancelCommand
        RelayCommand _CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                    _CancelCommand = new RelayCommand(CancelCommand_Execute, (canexecute) => { return true; });
                return _CancelCommand;
            }
        }

        public void CancelCommand_Execute(object sender)
        {
            MusicInfoUpdate content = sender as MusicInfoUpdate;
            if (content != null)
            {
                // False here lets the caller tell Cancel apart from OK.
                content.DialogResult = false;
                content.Close();
            }
        }
        #endregion
    }
}
