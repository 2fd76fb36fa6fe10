// Stands in for WIA automation's DeviceManager (wiaaut.dll, created by class id): the installed devices.
namespace WIA
{
    public interface DeviceManager
    {
        DeviceInfos DeviceInfos { get; }
    }
}
