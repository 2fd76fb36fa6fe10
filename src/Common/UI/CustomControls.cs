using System.Drawing;
using DevExpress.XtraEditors;

namespace Common.UI
{
    /// <summary>Shared styling of the program's controls.</summary>
    public static class CustomControls
    {
        /// <summary>Gives secondary buttons (No, Cancel ...) their plain white look.</summary>
        public static void SetButtonsStyle(params SimpleButton[] buttons)
        {
            foreach (SimpleButton button in buttons)
            {
                button.Appearance.BackColor = Color.White;
                button.Appearance.Options.UseBackColor = true;
            }
        }
    }
}
