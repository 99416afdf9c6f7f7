namespace Kies.Plugin.MusicManager
{
    /// <summary>
    /// One request to the music-info service: the item the answer belongs to, the ids to look up
    /// (or the artwork URI) and the file the request is made for.
    /// </summary>
    public class AMGRequestParam
    {
        public object TargetItem { get; private set; }
        public string TrackId { get; private set; }
        public string AlbumId { get; private set; }
        public string PerformerId { get; private set; }
        public string ImageUri { get; private set; }
        public string FilePath { get; private set; }

        public AMGRequestParam(object targetItem, string trackId, string albumId, string performerId, string filePath)
        {
            TargetItem = targetItem;
            TrackId = trackId;
            AlbumId = albumId;
            PerformerId = performerId;
            FilePath = filePath;
        }

        public AMGRequestParam(object targetItem, string trackId, string imageUri, string filePath)
        {
            TargetItem = targetItem;
            TrackId = trackId;
            ImageUri = imageUri;
            FilePath = filePath;
        }
    }
}
