// Stand-in for the host's DRM licence check (Kies.Interface.Multimedia.DRM).
namespace Kies.Interface.Multimedia.DRM
{
    public interface IDRMManager
    {
        bool IsLicenseExist(string filePath);
    }
}
