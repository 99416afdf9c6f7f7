// Stand-in for the host player's play list (IPlayListControl): raises which play-list item the player moved to.
using System;
using Kies.Interface.Multimedia.MediaPlay;

namespace Kies.Host
{
    public class PlayListControl : IPlayListControl
    {
        public event Action<IPlayListControl, string> NextItemPlayed;
        public event Action<IPlayListControl, string> PrevItemPlayed;
        public event Action<IPlayListControl, int, string> SpecificItemPlayed;

        public void RaiseNextItemPlayed(string source)
        {
            if (NextItemPlayed != null)
            {
                NextItemPlayed(this, source);
            }
        }

        public void RaisePrevItemPlayed(string source)
        {
            if (PrevItemPlayed != null)
            {
                PrevItemPlayed(this, source);
            }
        }

        public void RaiseSpecificItemPlayed(int index, string source)
        {
            if (SpecificItemPlayed != null)
            {
                SpecificItemPlayed(this, index, source);
            }
        }
    }
}
