// Stand-in for the host's tag service (IMetadataManager): reads and writes audio files' tags with TagLibSharp; ratings go to ID3v2 frames.
using System;
using System.Collections.Generic;
using System.Linq;
using AMG.Lasso;
using Kies.Interface.Multimedia.Metadata;
using TagLib;
using TagLib.Id3v2;

namespace Kies.Host
{
    public class MetadataManager : IMetadataManager
    {
        private const string RatingUser = "MusicHost";
        private const string AlbumRatingName = "ALBUMRATING";

        public MetadataManager(IAMGWrapHelper amgWrapHelper)
        {
            AMGWrapHelper = amgWrapHelper;
            GenreManager = new GenreManager();
            EqualizerList = new List<string> { "Normal", "Pop", "Rock", "Jazz", "Classic", "Dance", "Heavy", "Disco", "Soft", "Live", "Hall", "Bass Boost" };
        }

        public List<string> EqualizerList { get; private set; }
        public IGenreManager GenreManager { get; private set; }
        public IAMGWrapHelper AMGWrapHelper { get; private set; }

        /// <summary>
        /// The stand-in player needs no sound device, so its back end is always ready.
        /// </summary>
        public bool IsBassInitAvailable()
        {
            return true;
        }

        public bool GetAudioMetadata(string filePath, out AudioMetadata metadata)
        {
            metadata = null;
            try
            {
                using (File file = File.Create(filePath))
                {
                    TagLib.Tag tag = file.Tag;
                    TagLib.Id3v2.Tag id3 = file.GetTag(TagTypes.Id3v2) as TagLib.Id3v2.Tag;
                    PopularimeterFrame rating = id3 == null ? null : PopularimeterFrame.Get(id3, RatingUser, false);
                    UserTextInformationFrame albumRating = id3 == null ? null : UserTextInformationFrame.Get(id3, AlbumRatingName, false);
                    int albumRatingValue = 0;
                    if (albumRating != null)
                    {
                        int.TryParse(albumRating.Text.FirstOrDefault(), out albumRatingValue);
                    }

                    metadata = new AudioMetadata
                    {
                        Title = tag.Title,
                        Artist = tag.FirstPerformer,
                        Album = tag.Album,
                        AlbumArtist = tag.FirstAlbumArtist,
                        Composer = tag.FirstComposer,
                        Genre = tag.FirstGenre,
                        Year = (int)tag.Year,
                        TrackNo = (int)tag.Track,
                        DiscNum = (int)tag.Disc,
                        Lyrics = tag.Lyrics,
                        AlbumArt = tag.Pictures.Length > 0 ? tag.Pictures[0].Data.Data : null,
                        Rating = rating == null ? 0 : (rating.Rating + 25) / 51,
                        AlbumRating = albumRatingValue
                    };
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the text and number tags; lyrics and cover art only when asked to.
        /// </summary>
        public bool SetMetadata(string filePath, AudioMetadata metadata, bool isLyrics = false, bool isAlbumArt = false)
        {
            try
            {
                using (File file = File.Create(filePath))
                {
                    TagLib.Tag tag = file.Tag;
                    tag.Title = metadata.Title;
                    tag.Performers = ToArray(metadata.Artist);
                    tag.Album = metadata.Album;
                    tag.AlbumArtists = ToArray(metadata.AlbumArtist);
                    tag.Composers = ToArray(metadata.Composer);
                    tag.Genres = ToArray(metadata.Genre);
                    tag.Year = (uint)metadata.Year;
                    tag.Track = (uint)metadata.TrackNo;
                    tag.Disc = (uint)metadata.DiscNum;
                    if (isLyrics)
                    {
                        tag.Lyrics = metadata.Lyrics;
                    }
                    if (isAlbumArt)
                    {
                        tag.Pictures = metadata.AlbumArt == null
                            ? new IPicture[0]
                            : new IPicture[] { new Picture(new ByteVector(metadata.AlbumArt)) { Type = PictureType.FrontCover } };
                    }

                    TagLib.Id3v2.Tag id3 = file.GetTag(TagTypes.Id3v2) as TagLib.Id3v2.Tag;
                    if (id3 != null)
                    {
                        PopularimeterFrame.Get(id3, RatingUser, true).Rating = (byte)(metadata.Rating * 51);
                        UserTextInformationFrame.Get(id3, AlbumRatingName, true).Text = new[] { metadata.AlbumRating.ToString() };
                    }
                    file.Save();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the playing time and bit rate (kbit/s); false when the file cannot be read as audio.
        /// </summary>
        public bool GetAudioProperties(string filePath, out TimeSpan duration, out int bitrate)
        {
            duration = TimeSpan.Zero;
            bitrate = 0;
            try
            {
                using (File file = File.Create(filePath))
                {
                    duration = file.Properties.Duration;
                    bitrate = file.Properties.AudioBitrate;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string[] ToArray(string value)
        {
            return string.IsNullOrEmpty(value) ? new string[0] : new[] { value };
        }
    }
}
