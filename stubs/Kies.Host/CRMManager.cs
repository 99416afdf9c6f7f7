// Stand-in for the host's usage reporting (ICRMManager): each reported action is appended to the usage log instead of being sent.
using Kies.Interface.Framework;

namespace Kies.Host
{
    public class CRMManager : ICRMManager
    {
        private readonly KiesLogger _log;

        public CRMManager(KiesLogger log)
        {
            _log = log;
        }

        public void AddAction(CRM_Category category, PCMusicAction action)
        {
            _log.Log(string.Format("{0} {1}", category, action));
        }

        public void AddAction(CRM_Category category, PCMusicAction action, bool isSucceeded)
        {
            _log.Log(string.Format("{0} {1} {2}", category, action, isSucceeded));
        }

        public void AddAction(CRM_Category category, PCMusicAction action, string value, bool isSucceeded)
        {
            _log.Log(string.Format("{0} {1} {2} {3}", category, action, value, isSucceeded));
        }
    }
}
