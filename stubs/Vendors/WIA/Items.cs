// Stands in for WIA automation's Items (wiaaut.dll): a device's items, numbered from 1.
namespace WIA
{
    public interface Items
    {
        Item this[int Index] { get; }
    }
}
