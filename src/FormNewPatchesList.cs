/*
 * Tells the user that new patches are available and lets them start the update or suppress further
 * checks. Load picks one of two modes: an info-only mode with an OK button and a "don't show" box,
 * or a Yes/No mode that asks whether to update. Closing is always cancelled and the form is only
 * hidden, so one instance can be shown again through RefreshData. Suppressing checks sets
 * Globals.HasUpdaterTimer to false and stops UpdaterTimer.
 */
using System.Windows.Forms;
using Common;
using Common.Logger;
using Common.UI;
using ZvitClientInterface.Client;
using DevExpress.XtraEditors;
using ZvitClientInterface.Properties;
using ZvitShared.Client;

namespace ZvitClientInterface
{
    public class FormNewPatchesList : FormZBase
    {
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.Misc.UltraPanel pnButtons;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor uCheckEditorShow;
        private DevExpress.XtraEditors.SimpleButton ultraBtNo;
        private DevExpress.XtraEditors.SimpleButton ultraBtYes;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private System.Windows.Forms.Panel panel2;

        public FormNewPatchesList()
        {
            InitializeComponent();

            // The shared button style is applied to the No/OK button only outside MultyUser
            // interop mode.
            if (Globals.InteropMode != ZvitInterface.PrgInteropMode.MultyUser)
            {
                Common.UI.CustomControls.SetButtonsStyle(
                    this.ultraBtNo);
            }
        }

        /// <summary>
        /// sender must be a FormNewPatchesList; ShowDialog blocks until the form hides itself, and
        /// because closing only hides it, the same instance can be shown again later.
        /// </summary>
        internal static void RefreshData(object sender)
        {
            FormNewPatchesList form = sender as FormNewPatchesList;
            if (!form.Visible)
            {
                form.ShowDialog();
            }
            form.Refresh();
        }

        private void FormNewPatchesList_Load(object sender, System.EventArgs e)
        {
            this.Text = Globals.PrgName;

            // Info-only mode is used when IsNetRealization is set or the IsAccess check for the
            // combined admin subsystems fails; Yes is hidden and No becomes OK, otherwise the
            // checkbox is hidden.
            if (ResourceLifeTimeManager.IsNetRealization || !SubSystemAccess.IsAccess(ZvitInterface.SubSystems.SubSysAdmin | ZvitInterface.SubSystems.SubSysAdminLocalOptions))
            {
                ultraLabel1.Text = string.Format(Resource.UpdateMess2, Globals.PrgName);
                ultraBtYes.Visible = false;
                ultraBtNo.Text = "OK";
            }
            else
            {
                uCheckEditorShow.Visible = false;
                ultraLabel1.Text = string.Format(Resource.UpdateMess1, Globals.PrgName);
            }
                    
        }

        private void ultraBtYes_Click(object sender, System.EventArgs e)
        {
            // Yes is only visible in the local mode, where the checkbox is hidden, so this first
            // branch is the usual path.
            if (ResourceLifeTimeManager.IsNetRealization == false && this.uCheckEditorShow.Checked == false)
            {
                UpdaterTimer.StopCheckForNewPatches();
                // Close only hides the form via FormClosing, so the dialog is gone before
                // RaiseLoadPatches runs.
                Close();
                Globals.MainWindow.RaiseLoadPatches();
            }
            else
            {
                // A checked box turns the updater flag off as well as stopping checks; unchecked,
                // Yes just hides the form.
                if (this.uCheckEditorShow.Checked == true)
                {
                    Globals.HasUpdaterTimer = false;

                    UpdaterTimer.StopCheckForNewPatches();
                }

                this.Close();
            }
        }

        private void ultraBtNo_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void uCheckEditorShow_CheckedChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Cancelling here turns every close, including Close calls, the Yes/No DialogResult and
        /// the title-bar button, into a hide.
        /// </summary>
        private void FormNewPatchesList_FormClosing(object sender, FormClosingEventArgs e)
        {
            //Never close it!

            e.Cancel = true;
            Visible = false;
            // In the IsNetRealization mode this is where a checked box takes effect, since that
            // mode offers only OK, which goes through this handler.
            if (ResourceLifeTimeManager.IsNetRealization && this.uCheckEditorShow.Checked == true)
            {
                Globals.HasUpdaterTimer = false;

                UpdaterTimer.StopCheckForNewPatches();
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

        /// <summary>
        /// Designer layout with fixed sizes; the label text and button captions set here are
        /// replaced in Load depending on the mode.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.pnButtons = new Infragistics.Win.Misc.UltraPanel();
            this.uCheckEditorShow = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraBtNo = new DevExpress.XtraEditors.SimpleButton();
            this.ultraBtYes = new DevExpress.XtraEditors.SimpleButton();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pnButtons.ClientArea.SuspendLayout();
            this.pnButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uCheckEditorShow)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnButtons
            // 
            this.pnButtons.ClientArea.Controls.Add(this.uCheckEditorShow);
            this.pnButtons.ClientArea.Controls.Add(this.ultraBtNo);
            this.pnButtons.ClientArea.Controls.Add(this.ultraBtYes);
            this.pnButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnButtons.Location = new System.Drawing.Point(0, 63);
            this.pnButtons.Name = "pnButtons";
            this.pnButtons.Size = new System.Drawing.Size(467, 38);
            this.pnButtons.TabIndex = 3;
            // 
            // uCheckEditorShow
            // 
            this.uCheckEditorShow.AutoSize = true;
            this.uCheckEditorShow.Location = new System.Drawing.Point(12, 8);
            this.uCheckEditorShow.Name = "uCheckEditorShow";
            this.uCheckEditorShow.Size = new System.Drawing.Size(128, 17);
            this.uCheckEditorShow.TabIndex = 5;
            this.uCheckEditorShow.Text = "Не показувати вікно";
            this.uCheckEditorShow.CheckedChanged += new System.EventHandler(this.uCheckEditorShow_CheckedChanged);
            // 
            // ultraBtNo
            // 
            this.ultraBtNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraBtNo.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ultraBtNo.Appearance.Options.UseFont = true;
            this.ultraBtNo.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.ultraBtNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ultraBtNo.Location = new System.Drawing.Point(380, 8);
            this.ultraBtNo.Name = "ultraBtNo";
            this.ultraBtNo.Size = new System.Drawing.Size(75, 23);
            this.ultraBtNo.TabIndex = 4;
            this.ultraBtNo.Text = "Ні";
            this.ultraBtNo.Click += new System.EventHandler(this.ultraBtNo_Click);
            // 
            // ultraBtYes
            // 
            this.ultraBtYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraBtYes.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ultraBtYes.Appearance.Options.UseFont = true;
            this.ultraBtYes.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.ultraBtYes.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ultraBtYes.Location = new System.Drawing.Point(299, 8);
            this.ultraBtYes.Name = "ultraBtYes";
            this.ultraBtYes.Size = new System.Drawing.Size(75, 23);
            this.ultraBtYes.TabIndex = 3;
            this.ultraBtYes.Text = "Так";
            this.ultraBtYes.Click += new System.EventHandler(this.ultraBtYes_Click);
            // 
            // ultraLabel1
            // 
            appearance1.TextHAlignAsString = "Center";
            appearance1.TextVAlignAsString = "Middle";
            this.ultraLabel1.Appearance = appearance1;
            this.ultraLabel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraLabel1.Location = new System.Drawing.Point(8, 8);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(451, 47);
            this.ultraLabel1.TabIndex = 1;
            this.ultraLabel1.Text = "Доступні нові оновлення програми MEDoc.\r\nБажаєте оновити програму?";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.ultraLabel1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(8);
            this.panel2.Size = new System.Drawing.Size(467, 63);
            this.panel2.TabIndex = 5;
            // 
            // FormNewPatchesList
            // 
            this.AcceptButton = this.ultraBtYes;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(467, 101);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.pnButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormNewPatchesList";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormNewPatchesList_FormClosing);
            this.Load += new System.EventHandler(this.FormNewPatchesList_Load);
            this.pnButtons.ClientArea.ResumeLayout(false);
            this.pnButtons.ClientArea.PerformLayout();
            this.pnButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uCheckEditorShow)).EndInit();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
