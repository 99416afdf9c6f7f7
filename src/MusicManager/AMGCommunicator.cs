/*
 * Looks up track, album, performer and artwork data through the host's music-info helper, without
 * blocking the caller. Each public method hands its request to Start, which runs the matching
 * lookup on a new background STA thread. The lookup then raises its Completed event with the
 * request and the result. Subscribers therefore run on that worker thread and must switch threads
 * themselves before touching UI. The helper and metadata manager come from the host once, at
 * construction, and are shared by all running lookups.
 */
using System;
using System.Collections.Generic;
using AMG.Lasso;
using Kies.Interface.Framework;
using Kies.Interface.Multimedia.Metadata;

namespace Kies.Plugin.MusicManager
{
    /// <summary>
    /// Runs each music-info request on its own STA background thread and reports the answer through
    /// the matching Completed event, on that worker thread. A failed lookup reports null.
    /// </summary>
    public class AMGCommunicator
    {
        public event Action<AMGRequestParam, IAMGTrackInfo> RequestTrackInfoCompleted;
        public event Action<AMGRequestParam, IList<AlbumTracks>> RequestAlbumTracksInfoListCompleted;
        public event Action<AMGRequestParam, IAMGPerformerInfo> RequestPerformerInfoCompleted;
        public event Action<AMGRequestParam, byte[]> RequestArtworkImageCompleted;

        private IAMGWrapHelper AMGWrapHelper { get; set; }
        private IMetadataManager MetadataManager { get; set; }

        public AMGCommunicator(IPluginHost pluginHost)
        {
            MetadataManager = pluginHost.MetadataManager;
            AMGWrapHelper = pluginHost.MetadataManager.AMGWrapHelper;
        }

        public void RequestTrackInfoAsync(AMGRequestParam request)
        {
            Start(RequestTrackInfoThread, request);
        }

        public void RequestAlbumTracksInfoListAsync(AMGRequestParam request)
        {
            Start(RequestAlbumTracksInfoListThread, request);
        }

        public void RequestPerformerInfoAsync(AMGRequestParam request)
        {
            Start(RequestPerformerInfoThread, request);
        }

        public void RequestArtworkImageAsync(AMGRequestParam request)
        {
            Start(RequestArtworkImageThread, request);
        }

        /// <summary>
        /// Background threads do not keep the process alive, so a pending lookup is abandoned when
        /// the application exits.
        /// </summary>
        private static void Start(System.Threading.ParameterizedThreadStart work, AMGRequestParam request)
        {
            System.Threading.Thread thread = new System.Threading.Thread(work);
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start(request);
        }

        /// <summary>
        /// Looks the track up by its id, or, without one, by the title and artist in the file's tags.
        /// </summary>
        private void RequestTrackInfoThread(object request)
        {
            AMGRequestParam param = (AMGRequestParam)request;
            IAMGTrackInfo track = null;
            AudioMetadata metadata;
            // The id lookup comes first; an empty id or an id that finds nothing falls through to
            // the tag lookup.
            if (!string.IsNullOrEmpty(param.TrackId))
            {
                track = AMGWrapHelper.GetTrackInfo(param.TrackId, null, null);
            }
            // The tag lookup runs only when a file path is given and the metadata manager both
            // returns true and hands back metadata.
            if (track == null && !string.IsNullOrEmpty(param.FilePath) && MetadataManager.GetAudioMetadata(param.FilePath, out metadata) && metadata != null)
            {
                track = AMGWrapHelper.GetTrackInfo(null, metadata.Title, metadata.Artist);
            }
            // With no subscriber, the result is dropped.
            if (RequestTrackInfoCompleted != null)
            {
                RequestTrackInfoCompleted(param, track);
            }
        }

        private void RequestAlbumTracksInfoListThread(object request)
        {
            AMGRequestParam param = (AMGRequestParam)request;
            // Both the track id and the album id are passed; the helper chooses how to use them.
            IList<AlbumTracks> albumTracksList = AMGWrapHelper.GetAlbumTracksList(param.TrackId, param.AlbumId);
            if (RequestAlbumTracksInfoListCompleted != null)
            {
                RequestAlbumTracksInfoListCompleted(param, albumTracksList);
            }
        }

        private void RequestPerformerInfoThread(object request)
        {
            AMGRequestParam param = (AMGRequestParam)request;
            IAMGPerformerInfo performer = AMGWrapHelper.GetPerformerInfo(param.PerformerId);
            if (RequestPerformerInfoCompleted != null)
            {
                RequestPerformerInfoCompleted(param, performer);
            }
        }

        private void RequestArtworkImageThread(object request)
        {
            AMGRequestParam param = (AMGRequestParam)request;
            byte[] image = AMGWrapHelper.GetArtworkImage(param.ImageUri);
            if (RequestArtworkImageCompleted != null)
            {
                RequestArtworkImageCompleted(param, image);
            }
        }
    }
}
