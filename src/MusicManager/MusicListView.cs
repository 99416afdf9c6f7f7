/*
 * Three view modes for the music list: List, Thumbnail and Detail.
 */
namespace Kies.Plugin.MusicManager
{
    public enum MusicListView
    {
        List,
        Thumbnail,
        Detail
    }
}
