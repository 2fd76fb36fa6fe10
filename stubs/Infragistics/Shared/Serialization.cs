// Stand-in for the namespace Infragistics.Shared.Serialization (only imported by the library, no member used).
namespace Infragistics.Shared.Serialization
{
    internal static class NamespaceMarker
    {
    }
}
