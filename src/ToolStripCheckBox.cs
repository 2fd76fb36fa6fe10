/*
 * Lets a ToolStrip host an Infragistics check editor, which is exposed through Editor.
 */
using Infragistics.Win.UltraWinEditors;
using System.Windows.Forms.Design;

namespace ZvitClientInterface;

[System.Windows.Forms.Design.ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
public class ToolStripCheckBox : System.Windows.Forms.ToolStripControlHost
{
    public ToolStripCheckBox() : base(new Infragistics.Win.UltraWinEditors.UltraCheckEditor())
    {
        // The default editor is 70 pixels wide and unchecked.
        Editor.Width = 70;
        Editor.Checked = false;
    }

    public ToolStripCheckBox(UltraCheckEditor editor) : base(editor)
    {
    }

    public Infragistics.Win.UltraWinEditors.UltraCheckEditor Editor
    {
        get
        {
            // Returns null if the hosted control is not an UltraCheckEditor.
            return Control as Infragistics.Win.UltraWinEditors.UltraCheckEditor;
        }
    }
}
