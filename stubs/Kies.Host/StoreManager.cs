// Stand-in for the host's music store (IStoreManager): no store plug-in is installed, so the store is never available and messages to it are only logged.
using Kies.Interface.Framework;
using Kies.Interface.StoreService;

namespace Kies.Host
{
    public class StoreManager : IStoreManager
    {
        private readonly KiesLogger _log;

        public StoreManager(KiesLogger log)
        {
            _log = log;
        }

        public bool IsStoreAvailable(StoreType storeType)
        {
            return false;
        }

        public void SendMessageToStorePlugin(StoreType storeType, object param)
        {
            _log.Log(string.Format("Store {0} not available; message not delivered: {1}", storeType, param));
        }
    }
}
