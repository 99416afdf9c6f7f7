// Stand-in for the host's playback contracts (Kies.Interface.Multimedia.MediaPlay): play states, repeat modes, the playing media and play-list events.
using System;

namespace Kies.Interface.Multimedia.MediaPlay
{
    public enum PlayStates
    {
        Stop,
        Play,
        Pause
    }

    public enum RepeatTypeEnum
    {
        None,
        All,
        Folder,
        Song
    }

    public interface IMediaPlayControl
    {
        string Source { get; }
    }

    public interface IPlayListControl
    {
        event Action<IPlayListControl, string> NextItemPlayed;
        event Action<IPlayListControl, string> PrevItemPlayed;
        event Action<IPlayListControl, int, string> SpecificItemPlayed;
    }
}
