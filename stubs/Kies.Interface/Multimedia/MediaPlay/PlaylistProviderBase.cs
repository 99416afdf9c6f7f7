// Stand-in for the host's play-list providers (Kies.Interface.Multimedia.MediaPlay): the player walks a provider's items by index.
using System.Collections;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Kies.Interface.Multimedia.MediaPlay
{
    public abstract class PlaylistCommon
    {
        public int CurrentIndex { get; set; }

        public int FirstIndex
        {
            get { return 0; }
        }

        public int LastIndex
        {
            get { return Total - 1; }
        }

        public abstract int Total { get; }
        public abstract string Current { get; }
        public abstract BitmapImage Image { get; }

        public bool Set(string filePath, string title, string thumbnail)
        {
            int oldIndex = CurrentIndex;
            for (int i = FirstIndex; i <= LastIndex; i++)
            {
                CurrentIndex = i;
                if (Current == filePath)
                {
                    return true;
                }
            }
            CurrentIndex = oldIndex;
            return false;
        }

        public bool MoveNext(bool isLoop)
        {
            if (CurrentIndex < LastIndex)
            {
                CurrentIndex++;
                return true;
            }
            if (isLoop && Total > 0)
            {
                CurrentIndex = FirstIndex;
                return true;
            }
            return false;
        }

        public bool MovePrevious(bool isLoop)
        {
            if (CurrentIndex > FirstIndex && CurrentIndex <= LastIndex)
            {
                CurrentIndex--;
                return true;
            }
            if (isLoop && Total > 0)
            {
                CurrentIndex = LastIndex;
                return true;
            }
            return false;
        }
    }

    public abstract class PlaylistProviderBase : PlaylistCommon
    {
        public IEnumerable Source { get; set; }

        public override int Total
        {
            get
            {
                ICollection collection = Source as ICollection;
                if (collection != null)
                {
                    return collection.Count;
                }
                return Source == null ? 0 : Source.Cast<object>().Count();
            }
        }

        public void UpdatePlaylist()
        {
            if (CurrentIndex > LastIndex)
            {
                CurrentIndex = LastIndex;
            }
            if (CurrentIndex < FirstIndex)
            {
                CurrentIndex = FirstIndex;
            }
        }
    }
}
