/*
 * Shows a modal dialog that asks whether to save unsaved changes in open documents, with Yes, No
 * and Cancel buttons and a check box to apply the answer to all documents. ShowDecision builds the
 * form, shows the main window's wait screen, opens the dialog, copies the check box state out and
 * then hides the wait screen.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Common.UI;
using ZvitClientInterface.Client;

namespace ZvitClientInterface
{
    public class FormSaveChangesDecision : FormZBase
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl pnContent;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.CheckEdit checkEdit1;
        private DevExpress.XtraEditors.SimpleButton ultraBtNo;
        private DevExpress.XtraEditors.SimpleButton ultraBtYes;
        private DevExpress.XtraEditors.SimpleButton ultraBtCanсel;
        private System.Windows.Forms.TableLayoutPanel pnButtons;

        /// <summary>
        /// Reads the live check box, so it must be read before disposal; ShowDecision does this
        /// inside its using block.
        /// </summary>
        public bool ApplyToAll { get { return checkEdit1.Checked; } }

        public FormSaveChangesDecision()
        {
            this.InitializeComponent();
            // Outside native interop mode, only No and Cancel get the shared button style, leaving
            // Yes as designed.
            if (Globals.InteropMode != ZvitInterface.PrgInteropMode.Native)
            {
                CustomControls.SetButtonsStyle(new SimpleButton[] { ultraBtNo, ultraBtCanсel });
            }
        }

        public static DialogResult ShowDecision(IWin32Window owner, string caption, out bool applyToAll)
        {
            object waitScreen = null;
            using (FormSaveChangesDecision form = new FormSaveChangesDecision())
            {
                Application.DoEvents();

                waitScreen = Globals.MainWindow.ShowWaitScreen();

                form.Text = caption;
                // Enter returns Yes through AcceptButton and Escape returns Cancel through
                // CancelButton; otherwise the clicked button's DialogResult is returned.
                DialogResult result = owner == null ? form.ShowDialog() : form.ShowDialog(owner);

                applyToAll = form.ApplyToAll;

                // HideWait is called only when ShowWaitScreen returned an object.
                if (waitScreen != null)
                    Globals.MainWindow.HideWait(waitScreen);

                return result;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSaveChangesDecision));
            this.pnContent = new DevExpress.XtraEditors.PanelControl();
            this.checkEdit1 = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.ultraBtCanсel = new DevExpress.XtraEditors.SimpleButton();
            this.ultraBtNo = new DevExpress.XtraEditors.SimpleButton();
            this.ultraBtYes = new DevExpress.XtraEditors.SimpleButton();
            this.pnButtons = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.pnContent)).BeginInit();
            this.pnContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit1.Properties)).BeginInit();
            this.pnButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnContent
            // 
            this.pnContent.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnContent.Controls.Add(this.checkEdit1);
            this.pnContent.Controls.Add(this.labelControl1);
            this.pnContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnContent.Location = new System.Drawing.Point(2, 2);
            this.pnContent.Name = "pnContent";
            this.pnContent.Size = new System.Drawing.Size(362, 72);
            this.pnContent.TabIndex = 0;
            // 
            // checkEdit1
            // 
            this.checkEdit1.Location = new System.Drawing.Point(23, 37);
            this.checkEdit1.Name = "checkEdit1";
            this.checkEdit1.Properties.AllowFocused = false;
            this.checkEdit1.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkEdit1.Properties.Appearance.Options.UseFont = true;
            this.checkEdit1.Properties.Caption = "Застосувати до всіх документів";
            this.checkEdit1.Size = new System.Drawing.Size(300, 20);
            this.checkEdit1.TabIndex = 0;
            this.checkEdit1.TabStop = false;
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Segoe UI", 9.2F);
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Appearance.Options.UseTextOptions = true;
            this.labelControl1.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControl1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelControl1.Location = new System.Drawing.Point(0, 0);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.labelControl1.Size = new System.Drawing.Size(362, 21);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = "У відкритих документах є незбережені зміни. Зберегти їх?";
            // 
            // ultraBtCanсel
            // 
            this.ultraBtCanсel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ultraBtCanсel.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ultraBtCanсel.Appearance.Options.UseFont = true;
            this.ultraBtCanсel.AutoSize = true;
            this.ultraBtCanсel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ultraBtCanсel.Location = new System.Drawing.Point(239, 3);
            this.ultraBtCanсel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.ultraBtCanсel.MinimumSize = new System.Drawing.Size(100, 0);
            this.ultraBtCanсel.Name = "ultraBtCanсel";
            this.ultraBtCanсel.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.ultraBtCanсel.Size = new System.Drawing.Size(100, 22);
            this.ultraBtCanсel.TabIndex = 7;
            this.ultraBtCanсel.Text = "Скасувати";
            // 
            // ultraBtNo
            // 
            this.ultraBtNo.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ultraBtNo.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ultraBtNo.Appearance.Options.UseFont = true;
            this.ultraBtNo.AutoSize = true;
            this.ultraBtNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.ultraBtNo.Location = new System.Drawing.Point(131, 3);
            this.ultraBtNo.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.ultraBtNo.MinimumSize = new System.Drawing.Size(100, 0);
            this.ultraBtNo.Name = "ultraBtNo";
            this.ultraBtNo.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.ultraBtNo.Size = new System.Drawing.Size(100, 22);
            this.ultraBtNo.TabIndex = 6;
            this.ultraBtNo.Text = "Ні";
            // 
            // ultraBtYes
            // 
            this.ultraBtYes.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.ultraBtYes.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ultraBtYes.Appearance.Options.UseFont = true;
            this.ultraBtYes.AutoSize = true;
            this.ultraBtYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.ultraBtYes.Location = new System.Drawing.Point(23, 3);
            this.ultraBtYes.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.ultraBtYes.MinimumSize = new System.Drawing.Size(100, 0);
            this.ultraBtYes.Name = "ultraBtYes";
            this.ultraBtYes.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.ultraBtYes.Size = new System.Drawing.Size(100, 22);
            this.ultraBtYes.TabIndex = 5;
            this.ultraBtYes.Text = "Так";
            // 
            // pnButtons
            // 
            this.pnButtons.AutoSize = true;
            this.pnButtons.ColumnCount = 5;
            this.pnButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnButtons.Controls.Add(this.ultraBtCanсel, 3, 0);
            this.pnButtons.Controls.Add(this.ultraBtYes, 1, 0);
            this.pnButtons.Controls.Add(this.ultraBtNo, 2, 0);
            this.pnButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnButtons.Location = new System.Drawing.Point(2, 74);
            this.pnButtons.Name = "pnButtons";
            this.pnButtons.RowCount = 1;
            this.pnButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnButtons.Size = new System.Drawing.Size(362, 28);
            this.pnButtons.TabIndex = 8;
            // 
            // FormSaveChangesDecision
            // 
            this.AcceptButton = this.ultraBtYes;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ultraBtCanсel;
            this.ClientSize = new System.Drawing.Size(366, 104);
            this.Controls.Add(this.pnContent);
            this.Controls.Add(this.pnButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("FormSaveChangesDecision.IconOptions.Icon")));
            this.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSaveChangesDecision";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.pnContent)).EndInit();
            this.pnContent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit1.Properties)).EndInit();
            this.pnButtons.ResumeLayout(false);
            this.pnButtons.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
