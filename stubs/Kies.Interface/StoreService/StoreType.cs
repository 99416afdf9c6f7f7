// Stand-in for the host's online-store kinds (Kies.Interface.StoreService); the store is never available here.
namespace Kies.Interface.StoreService
{
    public enum StoreType
    {
        MUSIC
    }
}
