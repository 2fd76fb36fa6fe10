// Stands in for WIA automation's ImageFile (wiaaut.dll): an acquired image.
namespace WIA
{
    public interface ImageFile
    {
        Vector FileData { get; }
    }
}
