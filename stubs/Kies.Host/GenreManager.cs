// Stand-in for the host's genre service (IGenreManager): the ID3 genre list, and the music-info service's genre names mapped onto it.
using System;
using System.Collections.Generic;
using System.Linq;
using Kies.Interface.Multimedia.Metadata;

namespace Kies.Host
{
    public class GenreManager : IGenreManager
    {
        public GenreManager()
        {
            GenreList = TagLib.Genres.Audio.OrderBy(g => g).ToList();
        }

        public List<string> GenreList { get; private set; }

        /// <summary>
        /// The first part of a compound service genre ("Pop/Rock") that the list knows, in the list's spelling;
        /// otherwise the service's own text, or defaultGenre when the service gave none.
        /// </summary>
        public string ConvertAMGToQuavilorGenre(string amgGenre, string defaultGenre)
        {
            if (string.IsNullOrEmpty(amgGenre))
            {
                return defaultGenre;
            }

            foreach (string part in amgGenre.Split('/', '&', ','))
            {
                string genre = GenreList.FirstOrDefault(g => string.Equals(g, part.Trim(), StringComparison.OrdinalIgnoreCase));
                if (genre != null)
                {
                    return genre;
                }
            }
            return amgGenre;
        }
    }
}
