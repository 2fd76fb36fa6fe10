// Stands in for WIA automation's DeviceInfo (wiaaut.dll): one installed device, before connecting.
namespace WIA
{
    public interface DeviceInfo
    {
        string DeviceID { get; }

        Device Connect();
    }
}
