/*
 * Modal dialog that asks the user to pick from a '|'-separated list, shown as checkboxes or as
 * radio buttons. Show creates the form, and Init builds the prompt, the option controls and an
 * OK/Cancel panel, then sizes the form around them. After OK, GetCheked reads the choice back from
 * the form's controls. The result is the chosen text, joined with '|' for checkboxes. It is an
 * empty string on Cancel, on an invalid type, or when nothing was chosen.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraEditors;
using Infragistics.Win.UltraWinEditors;

namespace ZvitClientInterface
{
    public class CheckBoxDialog : FormZBase
    {
        private const int BtWidth = 75;
        private const int BtHeight = 23;
        private const int FormMargin = 8;

        /// <summary>
        /// Показати форму вибору елементів у переліку
        /// </summary>
        /// <param name="prompt"></param>
        /// <param name="type">Тип відображення - 1 група checkbox | 2 radiobutton</param>
        /// <param name="elements">Перелік, розділений символом '|'</param>
        /// <returns>String.Empty - натиснута кнопка Cancel</returns>
        public static string Show(string prompt, int type, string elements)
        {
            string res = String.Empty;
            // Types other than 1 and 2 return an empty string without showing the form.
            if ((type < 1) || (type > 2))
                return res;

            using (CheckBoxDialog frm = new CheckBoxDialog())
            {
                frm.Init(prompt, type, elements);
                if (frm.ShowDialog() == DialogResult.OK)
                    res = frm.GetCheked();
            }
            return res;
        }

        private void Init(string prompt, int type, string elements)
        {
            KeyDown += new KeyEventHandler(Form_KeyDown);
            // Height starts small and is recomputed once the option controls are placed. Width
            // only grows, to fit the prompt with a 16-pixel margin on each side.
            Height = 32;
            Label lblPrompt = new Label();
            lblPrompt.Font = new Font("Verdana", (float)9);
            lblPrompt.Text = prompt;
            lblPrompt.AutoSize = true;
            lblPrompt.Parent = this;
            lblPrompt.Left = 16;
            lblPrompt.Top = 16;
            if (Width < lblPrompt.Width + 2 * lblPrompt.Left)
                Width = lblPrompt.Width + 2 * lblPrompt.Left;

            Panel pnlButtons = new Panel();
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Parent = this;
            // Panel height is 8 + 23 + 8 = 39. That figure is used twice in each form-height
            // calculation below.
            pnlButtons.Height = FormMargin + BtHeight + FormMargin;

            SimpleButton btOK = new SimpleButton();
            btOK.Font = new Font("Segoe UI", 8.8f);
            btOK.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.True;
            btOK.Text = "Так";
            btOK.Parent = pnlButtons;
            btOK.Top = FormMargin;
            btOK.Height = BtHeight;
            btOK.Width = BtWidth;
            // OK sits two button widths and two margins from the right edge, one margin to the
            // left of Cancel. Both buttons are anchored right, so they keep that spacing if the
            // panel width changes.
            btOK.Left = pnlButtons.Width - 2 * FormMargin - 2 * BtWidth;
            btOK.Anchor = AnchorStyles.Right;
            btOK.DialogResult = DialogResult.OK;
            AcceptButton = btOK;
            
            SimpleButton btCancel = new SimpleButton();
            btCancel.Font = new Font("Segoe UI", 8.8f);
            btCancel.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.True;
            btCancel.Text = "Скасувати";
            btCancel.Parent = pnlButtons;
            btCancel.Top = FormMargin;
            btCancel.Height = BtHeight;
            btCancel.Width = BtWidth;
            btCancel.Left = pnlButtons.Width - FormMargin - BtWidth;
            btCancel.Anchor = AnchorStyles.Right;
            btCancel.DialogResult = DialogResult.Cancel;
            CancelButton = btCancel;

            // A leading '#' marks an element as preselected. The check runs before trimming, so "
            // #a" shows "a" but is not preselected.
            string[] arrElements = elements.Split('|');
            if (type == 1)
            {
                for (int i = 0; i < arrElements.Length; ++i)
                {
                    UltraCheckEditor chb = new UltraCheckEditor();
                    chb.Text = arrElements[i].Trim().Trim('#').Trim();
                    chb.Parent = this;
                    chb.Left = 20;
                    chb.Top = 50 + 20 * i;
                    chb.Size = new System.Drawing.Size(130, 20);
                    if (arrElements[i].StartsWith("#"))
                        chb.Checked = true;
                    // Recomputed for every item, so the last one decides. With 3 items the last
                    // top is 90, giving 90 + 20 + 8 + 2 * 39 = 196.
                    Height = chb.Top + chb.Height + 8 + 2 * pnlButtons.Height;
                }
            }
            else if (type == 2)
            {
                UltraOptionSet rb = new UltraOptionSet();
                rb.AutoSize = true;
                rb.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
                rb.ItemSpacingVertical = FormMargin;
                rb.Parent = this;
                rb.Left = 20;
                rb.Top = 50;
                rb.Width = Width - 2 * FormMargin;
                // Sixteen pixels of padding plus 16 per item, so 3 items give 64.
                rb.Height = 2 * FormMargin + (arrElements.Length * 2 * FormMargin);

                for (int i = 0; i < arrElements.Length; ++i)
                {
                    var item = rb.Items.Add(i, arrElements[i].Trim().Trim('#').Trim());
                    if (arrElements[i].StartsWith("#"))
                        rb.CheckedItem = item;
                }
                Height = rb.Top + rb.Height + FormMargin + 2 * pnlButtons.Height;
            }

            FormBorderStyle = FormBorderStyle.FixedSingle;
            StartPosition = FormStartPosition.CenterScreen;
            // Pinning both limits to the computed size keeps the user from resizing the form.
            MaximumSize = new System.Drawing.Size(Width, Height);
            MinimumSize = new System.Drawing.Size(Width, Height);
            if (Client.Globals.InteropMode != ZvitInterface.PrgInteropMode.Text)
                Common.UI.CustomControls.SetButtonsStyle(new DevExpress.XtraEditors.SimpleButton[] { btCancel });
        }

        #region Function

        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the dialog with DialogResult.Cancel, so Show returns an empty string.
            if (e.KeyCode == Keys.Escape && sender is Form)
            {
                ((Form)sender).DialogResult = DialogResult.Cancel;
            }
        }


        private string GetCheked()
        {
            StringBuilder res = new StringBuilder();
            // Controls are walked in collection order. Texts of checked checkboxes are joined with
            // '|', while the first option set with a checked item returns that item's text at
            // once. The returned texts are the trimmed ones, without the '#' marker.
            foreach (Control c in this.Controls)
            {
                UltraCheckEditor chb = c as UltraCheckEditor;
                if (chb != null)
                {
                    if (chb.Checked)
                    {
                        if (res.Length > 0)
                            res.Append("|");
                        res.Append(chb.Text);
                    }
                }
                UltraOptionSet rb = c as UltraOptionSet;
                if (rb != null)
                {
                    if (rb.CheckedIndex > -1)
                        return rb.CheckedItem.DisplayText;
                }
            }
            return res.ToString();
        }
        #endregion

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CheckBoxDialog
            // 
            this.ClientSize = new System.Drawing.Size(346, 261);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CheckBoxDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);

        }
    }
}
