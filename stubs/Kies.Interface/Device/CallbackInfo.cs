// Stand-in for the host's device-transfer callback data (Kies.Interface.Device); no device is ever connected here.
namespace Kies.Interface.Device
{
    public class CallbackInfo
    {
    }
}
