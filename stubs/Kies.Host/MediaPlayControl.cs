// Stand-in for the host's media element (IMediaPlayControl): the file the player has opened.
using Kies.Interface.Multimedia.MediaPlay;

namespace Kies.Host
{
    public class MediaPlayControl : IMediaPlayControl
    {
        public MediaPlayControl(string source)
        {
            Source = source;
        }

        public string Source { get; private set; }
    }
}
