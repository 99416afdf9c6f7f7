// Stand-in for the host's main-window contracts (Kies.Interface.MainUI): the shared player bar and the side rich-info pane.
using System;
using Kies.Interface.Framework;
using Kies.Interface.Multimedia;
using Kies.Interface.Multimedia.MediaPlay;

namespace Kies.Interface.MainUI
{
    public delegate void RichInfoAreaWidth(double width);

    public interface IRichInfoArea
    {
        double RichInfoAreaWidth { get; }

        event RichInfoAreaWidth RichInfoAreaWidthChanged;
    }

    public interface IPlayerControl
    {
        event Action<IMediaPlayControl> Played;
        event Action<IMediaPlayControl> Paused;
        event Action<IMediaPlayControl> Ended;
        event Action<IMediaPlayControl, Exception> Failed;
        event Action<IPlayerControl, RepeatTypeEnum> RepeatTypeChanged;

        IPlayListControl PlayList { get; }
        PlaylistProviderBase PlayListProvider { get; set; }
        IMediaPlayControl CurrentPlayControl { get; }
        IPlugin OwnerPlugin { get; set; }
        string Source { get; set; }
        MediaType MediaType { get; }
        PlayStates CurrentPlayState { get; }
        bool IsPlaying { get; }
        TimeSpan Current { get; }
        TimeSpan Total { get; }
        bool IsMute { get; set; }
        RepeatTypeEnum RepeatType { get; set; }
        bool IsEnableNextButton { get; set; }
        bool IsEnablePrevButton { get; set; }
        string DisplayMessageMain { get; set; }

        void SetCurrentItem();
        bool PlayAt(int index, IPlugin plugin);
        void Play();
        void Pause();
        void Stop();
        void Close();
        void PlayNext();
        void PlayPrev();
        void Seek(TimeSpan position);
        void SetMusicEqualizer(int equalizer);
        void ResetMediaPlayControl();
    }
}
