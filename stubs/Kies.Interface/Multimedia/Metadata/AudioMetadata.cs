// Stand-in for the host's tag data (Kies.Interface.Multimedia.Metadata): the tags of one audio file as read or to be written.
namespace Kies.Interface.Multimedia.Metadata
{
    public class AudioMetadata
    {
        public string Title { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public string AlbumArtist { get; set; }
        public string Composer { get; set; }
        public string Genre { get; set; }
        public int Year { get; set; }
        public int TrackNo { get; set; }
        public int DiscNum { get; set; }
        public int Rating { get; set; }
        public int AlbumRating { get; set; }
        public byte[] AlbumArt { get; set; }
        public string Lyrics { get; set; }
    }
}
