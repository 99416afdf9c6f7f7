/*
 * View model for the similar-song dialog. It exposes a prompt built from the selected track's
 * title, the list of limit units, and the limit value and selected unit. OK and Cancel record the
 * outcome in the dialog's DialogResult and close it.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Kies.Interface.Multimedia;
using Kies.Locale.Resources;
using Kies.MVVM;
using Kies.Plugin.ContentsManager.Define;
using System.Data;

namespace Kies.Plugin.MusicManager.Popup
{
    public class GetSimilarSongConditionDlgVM : ViewModelBase
    {

        /// <summary>
        /// The music manager view model, read for the current selection in GetSimilarText.
        /// </summary>
        MusicManagerVM _musicManagerVM;

        ObservableCollection<string> _LimitPropertyComboSource;
        public ObservableCollection<string> LimitPropertyComboSource
        {
            get
            {
                return _LimitPropertyComboSource;
            }
            set
            {
                _LimitPropertyComboSource = value;
                OnPropertyChanged("LimitPropertyComboSource");
            }
        }

        public GetSimilarSongConditionDlgVM(MusicManagerVM musicManagerVM)
        {
            _musicManagerVM = musicManagerVM;
            // The field initializer for _LimitProperty runs before this constructor body, so the
            // array is already filled when it is copied into the bound collection.
            LimitPropertyComboSource = new ObservableCollection<string> (_LimitProperty);
        }

        bool _limitCheked;
        public bool limitCheked
        {
            get
            {
                return _limitCheked;
            }
            set
            {
                _limitCheked = value;
                OnPropertyChanged("limitCheked");
            }
        }

        public string GetSimilarText 
        {
            get
            {
                // The caller must set SelectedItem to a DataRowView with a Title column first;
                // otherwise the cast yields null and this getter throws. The title is placed into
                // the localized message format.
                string title = (_musicManagerVM.SelectedItem as DataRowView).Row.Field<string>("Title");
                return string.Format(Res.MSG_MakeMoodPlaylist, title);
            }
        }

        //제한 설정 
        private string[] _LimitProperty = new string[]{ 
            Res.MNU_NumOfItems, // – 항목 수       
            Res.MNU_Time, // – 재생 길이      
            Res.MNU_DetailWindowMinute, // – 분    
            "MB", 
            "GB"
        };

        /// <summary>
        /// The default limit is 25, counted in the unit chosen by LimitPropertySelectedIndex.
        /// </summary>
        public int _LimitDetailText = 25;
        public int LimitDetailText
        {
            get
            {
                return _LimitDetailText;

            }
            set
            {
                if (_LimitDetailText != value)
                {
                    _LimitDetailText = value;
                    OnPropertyChanged("LimitDetailText");
                }
            }
        }

        /// <summary>
        /// Index 0 selects the first unit in the list, the number of items.
        /// </summary>
        public int _LimitPropertySelectedIndex = 0;
        public int LimitPropertySelectedIndex
        {
            get
            {
                return _LimitPropertySelectedIndex;

            }
            set
            {
                if (_LimitPropertySelectedIndex != value)
                {
                    _LimitPropertySelectedIndex = value;
                    OnPropertyChanged("LimitPropertySelectedIndex");
                }
            }
        }

        #region ~OKCommand
        RelayCommand _OKCommand;
        public ICommand OKCommand
        {
            get
            {
                if (_OKCommand == null)
                    _OKCommand = new RelayCommand(
                            OKCommand_Execute,
                            (canexecute) =>
                            {
                                return true;
                            });

                return _OKCommand;
            }
        }

        /// <summary>
        /// The command parameter must be the dialog itself; with any other sender nothing happens
        /// and the dialog stays open.
        /// </summary>
        public void OKCommand_Execute(object sender)
        {
            GetSimilarSongConditionDlg content = sender as GetSimilarSongConditionDlg;
            if (content != null)
            {
                content.DialogResult = true;

                content.Close();
            }
        }
        #endregion

        #region ~CancelCommand
        RelayCommand _CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                    _CancelCommand = new RelayCommand(
                            CancelCommand_Execute,
                            (canexecute) =>
                            {
                                return true;
                            });

                return _CancelCommand;
            }
        }

        /// <summary>
        /// Same as OK, but it records false before closing.
        /// </summary>
        public void CancelCommand_Execute(object sender)
        {
            GetSimilarSongConditionDlg content = sender as GetSimilarSongConditionDlg;
            if (content != null)
            {
                content.DialogResult = false;

                content.Close();
            }
        }
        #endregion
    }
}
