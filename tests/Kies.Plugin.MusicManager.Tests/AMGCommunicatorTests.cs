/*
 * Drives AMGCommunicator on the class-wide HostFixture host. Each Request...Async call returns at
 * once, and its result arrives through a Completed event, which a Completion catches.
 * Completion.Wait blocks for up to ten seconds and fails the test if the event never comes. The
 * lookups chain: the track found for a library row gives the Id for the album-list request, and
 * the first album's ImageUri gives the artwork request. xUnit builds a new instance per test, so
 * _amg and its handlers start fresh, while the fixture's songs stay for the whole class.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AMG.Lasso;
using Kies.Plugin.Popup;
using Xunit;

namespace Kies.Plugin.MusicManager.Tests
{
    /// <summary>
    /// Music info, as far as it loads without WPF: the lookup chain ImportMusicInfoVM drives through
    /// AMGCommunicator for a MusicFile of the library. Its candidates (TrackAlbumInfo) and confirm need WPF.
    /// </summary>
    public class AMGCommunicatorTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture _fixture;
        private readonly AMGCommunicator _amg;
        /// <summary>
        /// Wait resets the event after each catch, so this one Completion can take several track
        /// lookups in turn within a test, as the second test does.
        /// </summary>
        private readonly Completion<IAMGTrackInfo> _track = new Completion<IAMGTrackInfo>();

        public AMGCommunicatorTests(HostFixture fixture)
        {
            _fixture = fixture;
            _amg = new AMGCommunicator(fixture.Host);
            _amg.RequestTrackInfoCompleted += _track.Set;
        }

        /// <summary>
        /// The first request ImportMusicInfoVM sends for a file shown in the dialog.
        /// </summary>
        private AMGRequestParam Request(DataRowView row)
        {
            return new AMGRequestParam(new MusicFile(row), row["TrackID"].ToString(), null, null, row["FilePath"].ToString());
        }

        [Fact]
        public void LookupOfALibrarySongFindsItsAlbumsAndArtwork()
        {
            AMGRequestParam request = Request(_fixture.AddSong("looked-up", "Tin Roof Morning", "The Lantern Fields"));
            Completion<IList<AlbumTracks>> albums = new Completion<IList<AlbumTracks>>();
            Completion<byte[]> artwork = new Completion<byte[]>();
            _amg.RequestAlbumTracksInfoListCompleted += albums.Set;
            _amg.RequestArtworkImageCompleted += artwork.Set;

            _amg.RequestTrackInfoAsync(request);
            IAMGTrackInfo track = _track.Wait();
            Assert.Same(request, _track.Request);
            // T300 is the id the host's catalogue gives for this title and artist, since the row's
            // TrackID is still empty at this point.
            Assert.Equal("T300", track.Id);

            _amg.RequestAlbumTracksInfoListAsync(new AMGRequestParam(request.TargetItem, track.Id, null, request.FilePath));
            IList<AlbumTracks> candidates = albums.Wait();
            Assert.Same(request.TargetItem, ((AMGRequestParam)albums.Request).TargetItem);
            Assert.Equal(new[] { "A200", "A202" }, candidates.Select(c => c.Album.Id));
            Assert.Equal(1, candidates[0].Tracks[0].TrackNumber);

            _amg.RequestArtworkImageAsync(new AMGRequestParam(null, null, candidates[0].Album.ImageUri, null));
            Assert.Equal(File.ReadAllBytes(Path.Combine(_fixture.Host.CatalogueFolder, "art", "A200.png")), artwork.Wait());
        }

        [Fact]
        public void StoredTrackIdWinsOverTheTagsAndAnUnknownSongReportsNull()
        {
            DataRowView row = _fixture.AddSong("unknown", "Unwritten Song", "Nobody");
            _amg.RequestTrackInfoAsync(Request(row));
            // A song the catalogue lacks still raises the Completed event, with a null track; if
            // the event were missing, Wait would fail instead.
            Assert.Null(_track.Wait());

            // Writing TrackID changes the row that Request reads, so the next lookup carries T312
            // while the tags still name an unknown song.
            row["TrackID"] = "T312";
            _amg.RequestTrackInfoAsync(Request(row));
            Assert.Equal("Night Ferry", _track.Wait().Name);
        }
    }
}
