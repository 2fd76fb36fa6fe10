/*
 * Modal dialog that asks whether to print a document as an original, a copy or both, and reports
 * the choice as PrintNaklDocType flags. The caller shows it and, on an OK result, reads
 * DocNaklType. The OK handler will not close the dialog while both boxes are clear, so a confirmed
 * result always carries at least one flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZvitInterface;
using Infragistics.Win.UltraWinEditors;

namespace ZvitClientInterface
{
    public class FormPrintVar : FormZBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SimpleButton bOK;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uchOrig;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uchCopy;

        public FormPrintVar()
        {
            InitializeComponent();

            // The Cancel button gets the shared custom style only outside SEGNO interop mode.
            if (Client.Globals.InteropMode != PrgInteropMode.SEGNO)
                Common.UI.CustomControls.SetButtonsStyle(btnCancel);

            CenterToScreen();
        }
        public PrintNaklDocType DocNaklType
        {
            get
            {
                // Original is set at the start so that the else branch can remove it by XOR. With
                // only Copy checked, dt becomes Original|Copy and the XOR leaves Copy; with both
                // checked it stays Original|Copy.
                PrintNaklDocType dt = PrintNaklDocType.Original;
                if (uchCopy.Checked) dt |= PrintNaklDocType.Copy;
                if (uchOrig.Checked)
                    dt |= PrintNaklDocType.Original;
                else
                    dt ^= PrintNaklDocType.Original;
                return dt;
            }
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            // With neither box checked, the dialog stays open after the warning because
            // DialogResult is left unset.
            if (!uchCopy.Checked && !uchOrig.Checked)
            {
                MsgBox.Show("Оберіть тип документа", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
                    
            }
            // Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPrintVar));
            this.bOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.uchOrig = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.uchCopy = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            ((System.ComponentModel.ISupportInitialize)(this.uchOrig)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uchCopy)).BeginInit();
            this.SuspendLayout();
            // 
            // bOK
            // 
            resources.ApplyResources(this.bOK, "bOK");
            this.bOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("bOK.Appearance.Font")));
            this.bOK.Appearance.Options.UseFont = true;
            this.bOK.Name = "bOK";
            this.bOK.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.True;
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnCancel.Appearance.Font")));
            this.btnCancel.Appearance.Options.UseFont = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.True;
            // 
            // uchOrig
            // 
            this.uchOrig.Checked = true;
            this.uchOrig.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.uchOrig, "uchOrig");
            this.uchOrig.Name = "uchOrig";
            // 
            // uchCopy
            // 
            resources.ApplyResources(this.uchCopy, "uchCopy");
            this.uchCopy.Name = "uchCopy";
            // 
            // FormPrintVar
            // 
            this.AcceptButton = this.bOK;
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uchCopy);
            this.Controls.Add(this.uchOrig);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.bOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("FormPrintVar.IconOptions.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormPrintVar";
            ((System.ComponentModel.ISupportInitialize)(this.uchOrig)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uchCopy)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
