// Stands in for WIA automation's Device (wiaaut.dll): a connected device and its items.
namespace WIA
{
    public interface Device
    {
        string DeviceID { get; }

        Items Items { get; }
    }
}
