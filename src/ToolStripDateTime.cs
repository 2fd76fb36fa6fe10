/*
 * DateTimeEditor adds a single clear button that sets the value to DBNull, and keeps that button
 * from being duplicated. ToolStripDateTime hosts a plain UltraDateTimeEditor in a ToolStrip and
 * re-raises its events with itself as the sender.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using System.Windows.Forms.Design;

namespace ZvitClientInterface;

public class DateTimeEditor : UltraDateTimeEditor
{

    public DateTimeEditor()
    {
        DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Always;

        Infragistics.Win.UltraWinEditors.EditorButton btClear = new Infragistics.Win.UltraWinEditors.EditorButton("clear");

        btClear.Appearance.Image = Properties.Resource.clear;

        btClear.Click += new Infragistics.Win.UltraWinEditors.EditorButtonEventHandler(btClear_Click);

        this.ButtonsRight.Add(btClear);

        this.ButtonsRight.ItemAdding += new Infragistics.Win.UltraWinEditors.EditorButtonEventHandler(ButtonsRight_ItemAdding);

        this.ButtonsRight.ItemAdded += new Infragistics.Win.UltraWinEditors.EditorButtonEventHandler(ButtonsRight_ItemAdded);
    }

    /// <summary>
    /// Removes buttons that ItemAdding renamed, meaning keys that start with "clear" but are not
    /// exactly "clear".
    /// </summary>
    private void ButtonsRight_ItemAdded(object sender, Infragistics.Win.UltraWinEditors.EditorButtonEventArgs e)
    {
        //удалить если есть дубли
        List<int> indexes = new List<int>();
        for (int i = 0; i < ButtonsRight.Count; i++)
        {
            if (ButtonsRight[i] is Infragistics.Win.UltraWinEditors.EditorButton btn &&
                btn.Key.StartsWith("clear") &&
                btn.Key != "clear")
            {
                indexes.Add(i);
            }
        }

        foreach (int index in indexes)
        {
            ButtonsRight.RemoveAt(index);
        }
    }

    private void ButtonsRight_ItemAdding(object sender, Infragistics.Win.UltraWinEditors.EditorButtonEventArgs e)
    {
        // A second button keyed "clear" gets "clear_" plus a GUID in N format. The ItemAdded
        // handler then removes it, so only the original remains.
        if (e.Button.Key == "clear" &&
            ButtonsRight.Exists(e.Button.Key))
        {
            e.Button.Key = "clear" + '_' + Guid.NewGuid().ToString("N");
        }
    }

    private void btClear_Click(object sender, Infragistics.Win.UltraWinEditors.EditorButtonEventArgs e)
    {
        Value = System.DBNull.Value;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // F4 never reaches the base editor's key handling.
        if (e.KeyCode != Keys.F4)
            base.OnKeyDown(e);
    }
}

[System.Windows.Forms.Design.ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
public class ToolStripDateTime : System.Windows.Forms.ToolStripControlHost
{
    public event EventHandler EditorLeave;

    public event EventHandler EditorValueChanged;

    /// <summary>
    /// This hosts the plain UltraDateTimeEditor, not DateTimeEditor, so it has no clear button.
    /// </summary>
    public ToolStripDateTime()
        : base(new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor())
    {
        Editor.Width = 70;
        Editor.DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Always;
    }

    public Infragistics.Win.UltraWinEditors.UltraDateTimeEditor Editor
    {
        get
        {
            return Control as Infragistics.Win.UltraWinEditors.UltraDateTimeEditor;
        }
    }

    /// <summary>
    /// Not attached to the editor here; a caller has to hook it to the editor's Leave event for
    /// EditorLeave to fire.
    /// </summary>
    public void OnEditorLeave(object sender, EventArgs e)
    {
        if (EditorLeave != null)
        {
            EditorLeave(this, e);
        }
    }

    /// <summary>
    /// Also needs to be attached by the caller, in this case to the editor's value-changed event.
    /// </summary>
    public void OnEditorValueChanged(object sender, EventArgs e)
    {
        if (EditorValueChanged != null)
        {
            EditorValueChanged(this, e);
        }
    }
}
