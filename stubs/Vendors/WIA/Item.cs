// Stands in for WIA automation's Item (wiaaut.dll): one item of a device (a scanner bed or feeder).
namespace WIA
{
    public interface Item
    {
    }
}
