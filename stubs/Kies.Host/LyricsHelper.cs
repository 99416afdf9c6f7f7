// Stand-in for the host's lyrics service (ILyricsHelper): the local lyrics store and the catalogue search; available while the catalogue folder is there.
using System.IO;
using System.Threading;
using Kies.Interface.Multimedia.Metadata;

namespace Kies.Host
{
    public class LyricsHelper : ILyricsHelper
    {
        private readonly string _catalogueFolder;
        private readonly SynchronizationContext _ui = SynchronizationContext.Current;

        /// <summary>
        /// Lyrics registered or deleted (on the lyrics worker threads) are marked in the library's Lyrics column on the host's thread.
        /// </summary>
        public LyricsHelper(string storePath, string catalogueFolder, MusicDB musicDB)
        {
            _catalogueFolder = catalogueFolder;
            Lyrics = new Lyrics(storePath, catalogueFolder);
            LyricsSearch = new LyricsSearch(catalogueFolder, Lyrics);
            Lyrics.LyricsChanged += (filePath, hasLyrics) => HostThread.Run(_ui, () => musicDB.SetDataRowValue(filePath, "Lyrics", hasLyrics));
        }

        public bool IsLyricsServiceAvailable
        {
            get { return Directory.Exists(_catalogueFolder); }
        }

        public Lyrics Lyrics { get; private set; }
        public LyricsSearch LyricsSearch { get; private set; }

        ILyrics ILyricsHelper.Lyrics { get { return Lyrics; } }
        ILyricsSearch ILyricsHelper.LyricsSearch { get { return LyricsSearch; } }
    }
}
