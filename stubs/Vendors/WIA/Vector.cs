// Stands in for WIA automation's Vector (wiaaut.dll): the bytes of an image file.
namespace WIA
{
    public interface Vector
    {
        object BinaryData { get; }
    }
}
