/*
 * Each test adds a song through the class-wide HostFixture and builds a LyricsParameter from its
 * library row. It then hooks a separate Completion to each Completed event it needs and runs the
 * async requests one at a time, waiting on each before starting the next. Results are checked both
 * through the value the event reports and through the host's own state: the row's Lyrics column
 * and the host's lyrics store. Songs get distinct file names because all tests of the class share
 * one temp folder and library.
 */
using System;
using System.Data;
using System.IO;
using Kies.Host;
using Kies.Interface.Multimedia.Metadata;
using Xunit;

namespace Kies.Plugin.MusicManager.Tests
{
    /// <summary>
    /// Lyrics (register, search, delete) through the plug-in's LyricsCommunicator on the host's lyrics service.
    /// </summary>
    public class LyricsCommunicatorTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture _fixture;
        private readonly LyricsCommunicator _lyrics;

        public LyricsCommunicatorTests(HostFixture fixture)
        {
            _fixture = fixture;
            _lyrics = new LyricsCommunicator(fixture.Host);
        }

        /// <summary>
        /// The request MusicManagerVM builds for a selected song.
        /// </summary>
        private LyricsParameter Request(DataRowView row)
        {
            // Duration and Bitrate are unboxed, so the columns must hold a TimeSpan and an int or
            // the cast throws. The (int) on TotalSeconds truncates, so 183.9 seconds gives a
            // PlayLength of 183.
            return new LyricsParameter { FilePath = row["FilePath"].ToString(), Title = row["Title"].ToString(), Artist = row["Artist"].ToString(), PlayLength = (int)((TimeSpan)row["Duration"]).TotalSeconds, Bitrate = (int)row["Bitrate"] };
        }

        [Fact]
        public void RegisteringAndDeletingLyricsMarksTheSongInTheLibrary()
        {
            DataRowView row = _fixture.AddSong("registered", "Tin Roof Morning", "The Lantern Fields");
            LyricsParameter request = Request(row);
            Completion<bool> added = new Completion<bool>();
            Completion<bool> removed = new Completion<bool>();
            _lyrics.RequestAddLyricsCompleted += added.Set;
            _lyrics.RequestRemoveLyricsCompleted += removed.Set;

            _lyrics.RequestAddLyricsAsync(request);
            Assert.True(added.Wait());
            Assert.Same(request, added.Request);
            // The add updates the very row the test holds, so its Lyrics column can be read right
            // after Wait without reloading the table.
            Assert.True((bool)row["Lyrics"]);
            string text = null;
            _fixture.Host.LyricsHelper.Lyrics.GetFullLyrics(request.FilePath, ref text);
            Assert.StartsWith("Rain taps a code on the tin", text);

            _lyrics.RequestRemoveLyricsAsync(request);
            Assert.True(removed.Wait());
            Assert.False((bool)row["Lyrics"]);
        }

        [Fact]
        public void SearchFindsTheCatalogueEntryAndMarkingRegistersIt()
        {
            LyricsParameter request = Request(_fixture.AddSong("searched", "Song", "Someone"));
            // The file's tags are placeholders; the search goes by the Artist and Title set on the
            // request here.
            request.Artist = "Mira Okonkwo";
            request.Title = "Rain Ledger";
            Completion<string> found = new Completion<string>();
            Completion<bool> marked = new Completion<bool>();
            _lyrics.RequestSearchLyricsCompleted += found.Set;
            _lyrics.RequestMarkingLyricsCompleted += marked.Set;

            _lyrics.RequestSearchLyricsAsync(request);
            Assert.Equal("L002.txt", Path.GetFileName(found.Wait()));

            // The search reports a file path, and its name without the extension is the MUID that
            // marking takes: L002.txt gives L002.
            request.LyricsInfo = new LyricsInfo { MUID = Path.GetFileNameWithoutExtension(found.Result) };
            _lyrics.RequestMarkingLyricsAsync(request);
            Assert.True(marked.Wait());
            Assert.True(_fixture.Host.LyricsHelper.Lyrics.HasLyrics(request.FilePath));
        }

        [Fact]
        public void EveryRequestFailsForASongTheCatalogueLacks()
        {
            LyricsParameter request = Request(_fixture.AddSong("unknown", "Unwritten Song", "Nobody"));
            // A MUID is set so that marking is tried with an id; the test expects that try to fail
            // too.
            request.LyricsInfo = new LyricsInfo { MUID = "L999" };
            Completion<bool> added = new Completion<bool>();
            Completion<string> found = new Completion<string>();
            Completion<bool> marked = new Completion<bool>();
            Completion<bool> removed = new Completion<bool>();
            _lyrics.RequestAddLyricsCompleted += added.Set;
            _lyrics.RequestSearchLyricsCompleted += found.Set;
            _lyrics.RequestMarkingLyricsCompleted += marked.Set;
            _lyrics.RequestRemoveLyricsCompleted += removed.Set;

            _lyrics.RequestAddLyricsAsync(request);
            Assert.False(added.Wait());
            _lyrics.RequestSearchLyricsAsync(request);
            Assert.Null(found.Wait());
            _lyrics.RequestMarkingLyricsAsync(request);
            Assert.False(marked.Wait());
            _lyrics.RequestRemoveLyricsAsync(request);
            Assert.False(removed.Wait());
            // None of the four failed requests may leave lyrics registered for the file.
            Assert.False(_fixture.Host.LyricsHelper.Lyrics.HasLyrics(request.FilePath));
        }
    }
}
