// Stand-in for the host's tag and lyrics services (Kies.Interface.Multimedia.Metadata); Kies.Host implements them.
using System.Collections.Generic;
using AMG.Lasso;

namespace Kies.Interface.Multimedia.Metadata
{
    public interface IMetadataManager
    {
        List<string> EqualizerList { get; }
        IGenreManager GenreManager { get; }
        IAMGWrapHelper AMGWrapHelper { get; }

        bool IsBassInitAvailable();
        bool GetAudioMetadata(string filePath, out AudioMetadata metadata);
        bool SetMetadata(string filePath, AudioMetadata metadata, bool isLyrics = false, bool isAlbumArt = false);
    }

    public interface IGenreManager
    {
        List<string> GenreList { get; }

        string ConvertAMGToQuavilorGenre(string amgGenre, string defaultGenre);
    }

    public interface ILyricsHelper
    {
        bool IsLyricsServiceAvailable { get; }
        ILyrics Lyrics { get; }
        ILyricsSearch LyricsSearch { get; }
    }

    public interface ILyrics
    {
        bool HasLyrics(string filePath);
        void GetFullLyrics(string filePath, ref string lyrics);
        bool InsertLyrics(string filePath, string title, string artist, int playLength, int bitrate);
        bool DeleteLyrics(string filePath);
    }

    public interface ILyricsSearch
    {
        string Search(string artist, string title, string filePath);
        int Marking(string artist, string title, string muid, string filePath, int playLength, int bitrate);
    }

    public class LyricsInfo
    {
        public string MUID { get; set; }
    }

    public class LyricsParameter
    {
        public string Artist { get; set; }
        public string Title { get; set; }
        public string FilePath { get; set; }
        public int PlayLength { get; set; }
        public int Bitrate { get; set; }
        public LyricsInfo LyricsInfo { get; set; }
    }
}
