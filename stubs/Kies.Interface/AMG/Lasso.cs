// Stand-in for the music-info service client library (AMG.Lasso): tracks, albums and performers as the service returns them.
using System.Collections.Generic;

namespace AMG.Lasso
{
    public interface IAMGPerformerInfo
    {
        string Id { get; }
        string Name { get; }
    }

    public interface IAMGTrackInfo
    {
        string Id { get; }
        string Name { get; }
        IList<IAMGPerformerInfo> Performers { get; }
    }

    public interface IAMGWrapHelper
    {
        IAMGTrackInfo GetTrackInfo(string trackId, string title, string artist);
        IList<AlbumTracks> GetAlbumTracksList(string trackId, string albumId);
        IAMGPerformerInfo GetPerformerInfo(string performerId);
        byte[] GetArtworkImage(string imageUri);
        string ConvertTrackInfoToXml(IAMGTrackInfo track);
        string ConvertAlbumInfoToXml(AMGAlbum album, bool isIncludeTracks, bool isIncludeImage);
    }

    public class AMGArtist
    {
        public string Name { get; set; }
    }

    public class AMGGenre
    {
        public string Description { get; set; }
    }

    public class AMGDisc
    {
        public AMGDisc()
        {
            Tracks = new List<IAMGTrackInfo>();
        }

        public IList<IAMGTrackInfo> Tracks { get; set; }
    }

    public class AMGAlbum
    {
        public AMGAlbum()
        {
            Discs = new List<AMGDisc>();
        }

        public string Id { get; set; }
        public string Title { get; set; }
        public string Date { get; set; }
        public string ImageUri { get; set; }
        public AMGArtist Artist { get; set; }
        public AMGGenre Genre { get; set; }
        public IList<AMGDisc> Discs { get; set; }
    }

    public class AMGAlbumTrack
    {
        public IAMGTrackInfo Track { get; set; }
        public int TrackNumber { get; set; }
        public int DiscNumber { get; set; }
    }

    public class AlbumTracks
    {
        public AlbumTracks()
        {
            Tracks = new List<AMGAlbumTrack>();
        }

        public AMGAlbum Album { get; set; }
        public IList<AMGAlbumTrack> Tracks { get; set; }
    }
}
