// Stands in for DevExpress namespaces that first-commit files import without using any of their types.
namespace DevExpress.LookAndFeel
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Utils.Menu
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.XtraBars
{
    internal static class NamespaceMarker
    {
    }
}
