// Stand-in for the host's shared player (IPlayerControl): plays no sound; a clock runs the position and ends a track after its playing time, and the player's and play list's events are raised as the host's player raises them.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Kies.Interface.Framework;
using Kies.Interface.MainUI;
using Kies.Interface.Multimedia;
using Kies.Interface.Multimedia.MediaPlay;

namespace Kies.Host
{
    public class Player : IPlayerControl, INotifyPropertyChanged
    {
        private readonly MetadataManager _metadata;
        private readonly FileFormatManager _fileFormat;
        private readonly PlayListControl _playList = new PlayListControl();
        private readonly SynchronizationContext _ui = SynchronizationContext.Current;
        private readonly Stopwatch _clock = new Stopwatch();
        private readonly Timer _timer;
        private MediaPlayControl _media;
        private PlaylistProviderBase _playListProvider;
        private TimeSpan _position;
        private PlayStates _playState;
        private RepeatTypeEnum _repeatType;
        private bool _isMute;
        private string _displayMessageMain;

        public Player(MetadataManager metadata, FileFormatManager fileFormat)
        {
            _metadata = metadata;
            _fileFormat = fileFormat;
            _timer = new Timer(state => HostThread.Run(_ui, CheckEnd), null, Timeout.Infinite, Timeout.Infinite);
            IsEnableNextButton = true;
            IsEnablePrevButton = true;
        }

        public event Action<IMediaPlayControl> Played;
        public event Action<IMediaPlayControl> Paused;
        public event Action<IMediaPlayControl> Ended;
        public event Action<IMediaPlayControl, Exception> Failed;
        public event Action<IPlayerControl, RepeatTypeEnum> RepeatTypeChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        #region State

        public IPlayListControl PlayList
        {
            get { return _playList; }
        }

        /// <summary>
        /// A play list handed over while a song is open stands on that song.
        /// </summary>
        public PlaylistProviderBase PlayListProvider
        {
            get { return _playListProvider; }
            set
            {
                _playListProvider = value;
                if (value != null && _media != null)
                {
                    value.Set(_media.Source, null, null);
                }
            }
        }

        public IPlugin OwnerPlugin { get; set; }
        public bool IsEnableNextButton { get; set; }
        public bool IsEnablePrevButton { get; set; }
        public TimeSpan Total { get; private set; }
        public int Equalizer { get; private set; }

        public IMediaPlayControl CurrentPlayControl
        {
            get { return _media; }
        }

        /// <summary>
        /// Setting it opens the file (stopped at its start); null closes it.
        /// </summary>
        public string Source
        {
            get { return _media == null ? null : _media.Source; }
            set { Open(value); }
        }

        public MediaType MediaType
        {
            get { return _media != null && _fileFormat.RetrieveFileMediaType(_media.Source) != EMediaType.FILE_UKNOWN ? MediaType.Music : MediaType.None; }
        }

        public PlayStates CurrentPlayState
        {
            get { return _playState; }
        }

        public bool IsPlaying
        {
            get { return _playState == PlayStates.Play; }
        }

        public TimeSpan Current
        {
            get
            {
                TimeSpan current = _position + _clock.Elapsed;
                return current < Total ? current : Total;
            }
        }

        public bool IsMute
        {
            get { return _isMute; }
            set
            {
                _isMute = value;
                OnPropertyChanged("IsMute");
            }
        }

        /// <summary>
        /// A new mode enables next and previous again; the owner plug-in may turn them off (repeat one song).
        /// </summary>
        public RepeatTypeEnum RepeatType
        {
            get { return _repeatType; }
            set
            {
                _repeatType = value;
                IsEnableNextButton = IsEnablePrevButton = true;
                OnPropertyChanged("RepeatType");
                if (RepeatTypeChanged != null)
                {
                    RepeatTypeChanged(this, value);
                }
            }
        }

        public string DisplayMessageMain
        {
            get { return _displayMessageMain; }
            set
            {
                _displayMessageMain = value;
                OnPropertyChanged("DisplayMessageMain");
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Opens the play list's current item.
        /// </summary>
        public void SetCurrentItem()
        {
            Source = PlayListProvider.Current;
        }

        public bool PlayAt(int index, IPlugin plugin)
        {
            PlayListProvider.CurrentIndex = index;
            OwnerPlugin = plugin;
            Source = PlayListProvider.Current;
            if (!Start())
            {
                return false;
            }
            _playList.RaiseSpecificItemPlayed(index, Source);
            return true;
        }

        /// <summary>
        /// Resumes a paused song; when stopped, plays the open file or else the play list's current item (its first
        /// when none is current).
        /// </summary>
        public void Play()
        {
            if (_playState == PlayStates.Play)
            {
                return;
            }
            if (_media == null && PlayListProvider != null)
            {
                PlayListProvider.UpdatePlaylist();
                SetCurrentItem();
            }
            Start();
        }

        public void Pause()
        {
            if (_playState != PlayStates.Play)
            {
                return;
            }
            _position = Current;
            _clock.Reset();
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            SetPlayState(PlayStates.Pause);
            if (Paused != null)
            {
                Paused(_media);
            }
        }

        public void Stop()
        {
            Halt();
        }

        public void Close()
        {
            Open(null);
        }

        public void ResetMediaPlayControl()
        {
            Halt();
            _media = null;
            OnPropertyChanged("Source");
        }

        /// <summary>
        /// Moves to the play list's next item and plays it (past the last item only when repeating all); the play list
        /// reports the move even when the item cannot be played (Total is then zero).
        /// </summary>
        public void PlayNext()
        {
            if (PlayListProvider != null && PlayListProvider.MoveNext(_repeatType == RepeatTypeEnum.All || _repeatType == RepeatTypeEnum.Folder))
            {
                Source = PlayListProvider.Current;
                Start();
                _playList.RaiseNextItemPlayed(Source);
            }
        }

        public void PlayPrev()
        {
            if (PlayListProvider != null && PlayListProvider.MovePrevious(_repeatType == RepeatTypeEnum.All || _repeatType == RepeatTypeEnum.Folder))
            {
                Source = PlayListProvider.Current;
                Start();
                _playList.RaisePrevItemPlayed(Source);
            }
        }

        public void Seek(TimeSpan position)
        {
            _position = position < TimeSpan.Zero ? TimeSpan.Zero : position < Total ? position : Total;
            if (_clock.IsRunning)
            {
                _clock.Restart();
            }
        }

        public void SetMusicEqualizer(int equalizer)
        {
            Equalizer = equalizer;
        }

        #endregion

        private void Open(string source)
        {
            Halt();
            TimeSpan duration = TimeSpan.Zero;
            int bitrate;
            if (source != null)
            {
                _metadata.GetAudioProperties(source, out duration, out bitrate);
            }
            _media = source == null ? null : new MediaPlayControl(source);
            Total = duration;
            OnPropertyChanged("Source");
        }

        /// <summary>
        /// Plays the open file from the current position; a file with no playing time cannot be played and fails.
        /// </summary>
        private bool Start()
        {
            if (_media == null)
            {
                return false;
            }
            if (Total == TimeSpan.Zero)
            {
                if (Failed != null)
                {
                    Failed(_media, new IOException("Cannot play " + _media.Source));
                }
                return false;
            }
            _clock.Restart();
            _timer.Change(250, 250);
            SetPlayState(PlayStates.Play);
            if (Played != null)
            {
                Played(_media);
            }
            return true;
        }

        private void Halt()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            _clock.Reset();
            _position = TimeSpan.Zero;
            SetPlayState(PlayStates.Stop);
        }

        /// <summary>
        /// At the end of a song: Ended, then the same song again (repeat song) or the next one.
        /// </summary>
        private void CheckEnd()
        {
            if (_playState != PlayStates.Play || Current < Total)
            {
                return;
            }
            IMediaPlayControl ended = _media;
            Halt();
            if (Ended != null)
            {
                Ended(ended);
            }
            if (_repeatType == RepeatTypeEnum.Song)
            {
                Start();
            }
            else
            {
                PlayNext();
            }
        }

        private void SetPlayState(PlayStates playState)
        {
            _playState = playState;
            OnPropertyChanged("CurrentPlayState");
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
