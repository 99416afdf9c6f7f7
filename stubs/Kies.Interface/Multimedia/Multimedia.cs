// Stand-in for the host's media-type enums (Kies.Interface.Multimedia). EMediaType keeps two naming families; AUDIO_* are aliases of FILE_*.
using System;

namespace Kies.Interface.Multimedia
{
    public enum EMediaType
    {
        FILE_UKNOWN,
        FILE_MP3,
        FILE_M4A,
        FILE_WMA,
        FILE_WAV,
        FILE_AUDIO,
        FILE_AUDIO_SUPPORTED,
        AUDIO_MP3 = FILE_MP3,
        AUDIO_WMA = FILE_WMA,
        AUDIO_WAV = FILE_WAV
    }

    [Flags]
    public enum EMediaProperty
    {
        None = 0,
        DRM = 1
    }

    [Flags]
    public enum MediaType
    {
        None = 0,
        Music = 1,
        Video = 2
    }
}
