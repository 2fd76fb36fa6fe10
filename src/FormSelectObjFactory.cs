/*
 * Modal picker that lists information bases keyed by Guid and returns the one the user confirms,
 * plus a remember flag. The static SelectObjFactory builds the form from a Guid-to-name dictionary
 * and shows it. On OK it turns the active list item's string key back into a Guid. An empty
 * dictionary makes the Load handler cancel at once, so the call returns false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Common.UI;
using DevExpress.XtraEditors;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinListView;
using ZvitInterface;

namespace ZvitClientInterface
{
    public class FormSelectObjFactory : FormZBase
    {
        #region Codegen

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private UltraPanel ultraPanel1;
        private SimpleButton btCancel;
        private SimpleButton btOK;
        private UltraLabel ultraLabel1;
        private UltraListView lwDB;

        #endregion

        #region Constructors

        /// <summary>
        /// Reflects the remember checkbox; SelectObjFactory reads it only after the dialog closes
        /// with OK.
        /// </summary>
        public bool SaveGUID { get { return cbSaveGUID.Checked; } }

        internal FormSelectObjFactory()
        {
            InitializeComponent();

            if (Client.Globals.InteropMode != PrgInteropMode.SEGNO)
                CustomControls.SetButtonsStyle(btCancel);
            
        }
        internal FormSelectObjFactory(Dictionary<Guid, string> dataBases1C) 
            : this()
        {
            // Each key is stored as the item key in Guid string form, which SelectObjFactory
            // parses back with new Guid.
            foreach (var db in dataBases1C)
            {
                lwDB.Items.Add(db.Key.ToString(), db.Value);
            }
            // The first base is activated and selected in advance, so pressing OK straight away
            // returns it.
            if (lwDB.Items.Count > 0)
            {
                lwDB.Items[0].Activate();
                lwDB.SelectedItems.Add(lwDB.Items[0]);
            }
        }

        #endregion

        public static bool SelectObjFactory(Dictionary<Guid, string> dataBases1C, out bool needSave, out Guid guid)
        {
            FormSelectObjFactory form = new FormSelectObjFactory(dataBases1C);
            // The outputs are reset before the dialog is shown, so a cancelled dialog yields
            // false, Guid.Empty and no save request.
            needSave = false;
            guid = Guid.Empty;
            if (form.ShowDialog(Client.Globals.MainWindow?.Win32Window) == DialogResult.OK)
            {
                var item = Utils.GetListActiveItem(form.lwDB);
                if (item != null)
                {
                    needSave = form.SaveGUID;
                    guid = new Guid(item.Key);
                }
                // OK returns true even when no item is active; in that case guid stays Guid.Empty
                // and needSave stays false.
                return true;
            }
            return false;
        }
        private void FormSelectObjFactory_Load(object sender, EventArgs e)
        {
            // Cancelling in Load closes the dialog before the user can act, so an empty list never
            // reaches the OK branch.
            if (lwDB.Items.Count == 0)
                DialogResult = DialogResult.Cancel;
        }

        #region Codegen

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
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.ultraPanel1 = new Infragistics.Win.Misc.UltraPanel();
            this.cbSaveGUID = new System.Windows.Forms.CheckBox();
            this.btCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btOK = new DevExpress.XtraEditors.SimpleButton();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.lwDB = new Infragistics.Win.UltraWinListView.UltraListView();
            this.ultraPanel1.ClientArea.SuspendLayout();
            this.ultraPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lwDB)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraPanel1
            // 
            // 
            // ultraPanel1.ClientArea
            // 
            this.ultraPanel1.ClientArea.Controls.Add(this.cbSaveGUID);
            this.ultraPanel1.ClientArea.Controls.Add(this.btCancel);
            this.ultraPanel1.ClientArea.Controls.Add(this.btOK);
            this.ultraPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ultraPanel1.Location = new System.Drawing.Point(0, 224);
            this.ultraPanel1.Name = "ultraPanel1";
            this.ultraPanel1.Size = new System.Drawing.Size(491, 42);
            this.ultraPanel1.TabIndex = 0;
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btCancel.Appearance.Options.UseFont = true;
            this.btCancel.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.True;
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(408, 8);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 1;
            this.btCancel.Text = "Скасувати";
            // 
            // btOK
            // 
            this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btOK.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btOK.Appearance.Options.UseFont = true;
            this.btOK.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.True;
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(320, 8);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 0;
            this.btOK.Text = "ОК";
            // 
            // ultraLabel1
            // 
            appearance1.TextVAlignAsString = "Middle";
            this.ultraLabel1.Appearance = appearance1;
            this.ultraLabel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ultraLabel1.Location = new System.Drawing.Point(0, 0);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(491, 32);
            this.ultraLabel1.TabIndex = 1;
            this.ultraLabel1.Text = "Вкажіть інформаційну базу для обміну даними";
            // 
            // lwDB
            // 
            this.lwDB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lwDB.ItemSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.False;
            this.lwDB.ItemSettings.HideSelection = false;
            this.lwDB.ItemSettings.SelectionType = Infragistics.Win.UltraWinListView.SelectionType.Single;
            this.lwDB.Location = new System.Drawing.Point(0, 32);
            this.lwDB.Name = "lwDB";
            this.lwDB.Size = new System.Drawing.Size(491, 192);
            this.lwDB.TabIndex = 2;
            this.lwDB.Text = "ultraListView1";
            this.lwDB.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            this.lwDB.ViewSettingsList.ImageSize = new System.Drawing.Size(0, -1);
            this.lwDB.ViewSettingsList.MultiColumn = false;
            // 
            // cbSaveGUID
            // 
            this.cbSaveGUID.AutoSize = true;
            this.cbSaveGUID.Location = new System.Drawing.Point(12, 12);
            this.cbSaveGUID.Name = "cbSaveGUID";
            this.cbSaveGUID.Size = new System.Drawing.Size(89, 17);
            this.cbSaveGUID.TabIndex = 2;
            this.cbSaveGUID.Text = "Запам\'ятати";
            this.cbSaveGUID.UseVisualStyleBackColor = true;
            // 
            // FormSelectObjFactory
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(491, 266);
            this.Controls.Add(this.lwDB);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this.ultraPanel1);
            this.Name = "FormSelectObjFactory";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Вибір інформаційної бази";
            this.Load += new System.EventHandler(this.FormSelectObjFactory_Load);
            this.ultraPanel1.ClientArea.ResumeLayout(false);
            this.ultraPanel1.ClientArea.PerformLayout();
            this.ultraPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lwDB)).EndInit();
            this.ResumeLayout(false);

        }

        private CheckBox cbSaveGUID;
        #endregion
        #endregion
    }
}
