using DevExpress.Utils.Svg;

namespace ZvitClientInterface.Common.UI
{
    /// <summary>
    /// The name "Common.UI.ImageHelper" as seen from inside the ZvitClientInterface namespace:
    /// hands on to the program's Common.UI.ImageHelper.
    /// </summary>
    public static class ImageHelper
    {
        public static SvgImage GetImage(string group, string name)
        {
            return global::Common.UI.ImageHelper.GetImage(group, name);
        }
    }
}
