// Stand-in for the music-info service (AMG.Lasso IAMGWrapHelper): answers track, album, performer and artwork requests from the catalogue shipped with Kies.Host (Catalogue/musicinfo.xml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AMG.Lasso;

namespace Kies.Host
{
    public class AMGWrapHelper : IAMGWrapHelper
    {
        private readonly List<AMGAlbum> _albums = new List<AMGAlbum>();
        private readonly Dictionary<string, AMGPerformerInfo> _performers = new Dictionary<string, AMGPerformerInfo>();

        public AMGWrapHelper(string catalogueFolder)
        {
            XElement catalogue = XElement.Load(Path.Combine(catalogueFolder, "musicinfo.xml"));
            foreach (XElement performer in catalogue.Elements("performer"))
            {
                _performers[(string)performer.Attribute("id")] = new AMGPerformerInfo { Id = (string)performer.Attribute("id"), Name = (string)performer.Attribute("name") };
            }
            foreach (XElement album in catalogue.Elements("album"))
            {
                string image = (string)album.Attribute("image");
                _albums.Add(new AMGAlbum
                {
                    Id = (string)album.Attribute("id"),
                    Title = (string)album.Attribute("title"),
                    Date = (string)album.Attribute("date"),
                    ImageUri = image == null ? null : new Uri(Path.Combine(catalogueFolder, image)).AbsoluteUri,
                    Artist = new AMGArtist { Name = _performers[(string)album.Attribute("artist")].Name },
                    Genre = new AMGGenre { Description = (string)album.Attribute("genre") },
                    Discs = album.Elements("disc").Select(disc => new AMGDisc
                    {
                        Tracks = disc.Elements("track").Select(track => (IAMGTrackInfo)new AMGTrackInfo
                        {
                            Id = (string)track.Attribute("id"),
                            Name = (string)track.Attribute("title"),
                            Performers = ((string)track.Attribute("performers")).Split(' ').Select(id => (IAMGPerformerInfo)_performers[id]).ToList()
                        }).ToList()
                    }).ToList()
                });
            }
        }

        /// <summary>
        /// The track with the id, or else the first track with the title (and, when given, a performer named artist).
        /// </summary>
        public IAMGTrackInfo GetTrackInfo(string trackId, string title, string artist)
        {
            IEnumerable<IAMGTrackInfo> tracks = _albums.SelectMany(a => a.Discs).SelectMany(d => d.Tracks);
            return tracks.FirstOrDefault(t => t.Id == trackId)
                ?? tracks.FirstOrDefault(t => Same(t.Name, title) && (string.IsNullOrEmpty(artist) || t.Performers.Any(p => Same(p.Name, artist))));
        }

        /// <summary>
        /// Every album (only albumId's, when given) holding the track or a recording of it (same title and first
        /// performer), each with that track's number and disc.
        /// </summary>
        public IList<AlbumTracks> GetAlbumTracksList(string trackId, string albumId)
        {
            IAMGTrackInfo wanted = GetTrackInfo(trackId, null, null);
            List<AlbumTracks> list = new List<AlbumTracks>();
            if (wanted == null)
            {
                return list;
            }
            foreach (AMGAlbum album in _albums.Where(a => string.IsNullOrEmpty(albumId) || a.Id == albumId))
            {
                AlbumTracks albumTracks = new AlbumTracks { Album = album };
                for (int disc = 0; disc < album.Discs.Count; disc++)
                {
                    for (int number = 0; number < album.Discs[disc].Tracks.Count; number++)
                    {
                        IAMGTrackInfo track = album.Discs[disc].Tracks[number];
                        if (Same(track.Name, wanted.Name) && Same(track.Performers[0].Id, wanted.Performers[0].Id))
                        {
                            albumTracks.Tracks.Add(new AMGAlbumTrack { Track = track, TrackNumber = number + 1, DiscNumber = disc + 1 });
                        }
                    }
                }
                if (albumTracks.Tracks.Count > 0)
                {
                    list.Add(albumTracks);
                }
            }
            return list;
        }

        public IAMGPerformerInfo GetPerformerInfo(string performerId)
        {
            AMGPerformerInfo performer;
            return _performers.TryGetValue(performerId, out performer) ? performer : null;
        }

        /// <summary>
        /// The bytes of an album's image (its ImageUri), or null when the catalogue has no such image.
        /// </summary>
        public byte[] GetArtworkImage(string imageUri)
        {
            string path = new Uri(imageUri).LocalPath;
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public string ConvertTrackInfoToXml(IAMGTrackInfo track)
        {
            return ToXml(track).ToString();
        }

        public string ConvertAlbumInfoToXml(AMGAlbum album, bool isIncludeTracks, bool isIncludeImage)
        {
            XElement xml = new XElement("album",
                new XAttribute("id", album.Id),
                new XElement("title", album.Title),
                new XElement("artist", album.Artist.Name),
                new XElement("date", album.Date),
                new XElement("genre", album.Genre.Description));
            if (isIncludeTracks)
            {
                xml.Add(album.Discs.Select(d => new XElement("disc", d.Tracks.Select(ToXml))));
            }
            if (isIncludeImage && album.ImageUri != null)
            {
                byte[] image = GetArtworkImage(album.ImageUri);
                xml.Add(new XElement("image", image == null ? null : Convert.ToBase64String(image)));
            }
            return xml.ToString();
        }

        private static XElement ToXml(IAMGTrackInfo track)
        {
            return new XElement("track",
                new XAttribute("id", track.Id),
                new XElement("title", track.Name),
                track.Performers.Select(p => new XElement("performer", new XAttribute("id", p.Id), p.Name)));
        }

        private static bool Same(string a, string b)
        {
            return string.Equals((a ?? string.Empty).Trim(), (b ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
