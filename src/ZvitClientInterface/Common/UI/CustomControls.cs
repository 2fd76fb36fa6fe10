using DevExpress.XtraEditors;

namespace ZvitClientInterface.Common.UI
{
    /// <summary>
    /// The name "Common.UI.CustomControls" as seen from inside the ZvitClientInterface namespace:
    /// hands on to the program's Common.UI.CustomControls.
    /// </summary>
    public static class CustomControls
    {
        public static void SetButtonsStyle(params SimpleButton[] buttons)
        {
            global::Common.UI.CustomControls.SetButtonsStyle(buttons);
        }
    }
}
