// Stand-in for the host's DRM licence service (IDRMManagerProvider, IDRMManager): no licence server is reachable, so no file ever has a licence.
using Kies.Interface.Framework;
using Kies.Interface.Multimedia.DRM;

namespace Kies.Host
{
    public class DRMManager : IDRMManagerProvider, IDRMManager
    {
        public IDRMManager GetDRMManager()
        {
            return this;
        }

        public bool IsLicenseExist(string filePath)
        {
            return false;
        }
    }
}
