namespace ZvitClientInterface.KzForm
{
    partial class FormExpBudget
    {
        private System.ComponentModel.IContainer components = null;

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
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem3 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem4 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem5 = new Infragistics.Win.ValueListItem();
            this.UGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel4 = new Infragistics.Win.Misc.UltraLabel();
            this.txtCodeRoz = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.utxtCodeRegionDKU = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.txtCodeDistrict = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.utxtCodeDistrictDKU = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.uceYear = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.ucePeriod = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.ultraLabel5 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel6 = new Infragistics.Win.Misc.UltraLabel();
            this.uosFormType = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.uteKPKV = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel7 = new Infragistics.Win.Misc.UltraLabel();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.UGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodeRoz)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.utxtCodeRegionDKU)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodeDistrict)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.utxtCodeDistrictDKU)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uceYear)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ucePeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uosFormType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uteKPKV)).BeginInit();
            this.SuspendLayout();
            // 
            // UGrid
            // 
            this.UGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.UGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            this.UGrid.Location = new System.Drawing.Point(8, 10);
            this.UGrid.Name = "UGrid";
            this.UGrid.Size = new System.Drawing.Size(540, 170);
            this.UGrid.TabIndex = 0;
            this.UGrid.Text = "ultraGrid1";
            // 
            // ultraLabel1
            // 
            this.ultraLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance1.TextVAlignAsString = "Middle";
            this.ultraLabel1.Appearance = appearance1;
            this.ultraLabel1.Location = new System.Drawing.Point(8, 197);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(115, 44);
            this.ultraLabel1.TabIndex = 3;
            this.ultraLabel1.Text = "Код розпорядника у мережі";
            // 
            // ultraLabel2
            // 
            this.ultraLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ultraLabel2.AutoSize = true;
            this.ultraLabel2.Location = new System.Drawing.Point(8, 248);
            this.ultraLabel2.Name = "ultraLabel2";
            this.ultraLabel2.Size = new System.Drawing.Size(113, 14);
            this.ultraLabel2.TabIndex = 4;
            this.ultraLabel2.Text = "Код обл. управ. ДКУ";
            // 
            // ultraLabel3
            // 
            this.ultraLabel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ultraLabel3.AutoSize = true;
            this.ultraLabel3.Location = new System.Drawing.Point(8, 276);
            this.ultraLabel3.Name = "ultraLabel3";
            this.ultraLabel3.Size = new System.Drawing.Size(65, 14);
            this.ultraLabel3.TabIndex = 5;
            this.ultraLabel3.Text = "Код району";
            // 
            // ultraLabel4
            // 
            this.ultraLabel4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ultraLabel4.AutoSize = true;
            this.ultraLabel4.Location = new System.Drawing.Point(8, 303);
            this.ultraLabel4.Name = "ultraLabel4";
            this.ultraLabel4.Size = new System.Drawing.Size(113, 14);
            this.ultraLabel4.TabIndex = 6;
            this.ultraLabel4.Text = "Код рай. управ. ДКУ";
            // 
            // txtCodeRoz
            // 
            this.txtCodeRoz.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtCodeRoz.Location = new System.Drawing.Point(146, 204);
            this.txtCodeRoz.MaxLength = 6;
            this.txtCodeRoz.Name = "txtCodeRoz";
            this.txtCodeRoz.Size = new System.Drawing.Size(66, 21);
            this.txtCodeRoz.TabIndex = 1;
            this.txtCodeRoz.TextChanged += new System.EventHandler(this.txtCodeRoz_TextChanged);
            this.txtCodeRoz.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtCodeRoz_KeyPress);
            // 
            // utxtCodeRegionDKU
            // 
            this.utxtCodeRegionDKU.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.utxtCodeRegionDKU.Location = new System.Drawing.Point(146, 244);
            this.utxtCodeRegionDKU.MaxLength = 2;
            this.utxtCodeRegionDKU.Name = "utxtCodeRegionDKU";
            this.utxtCodeRegionDKU.Size = new System.Drawing.Size(66, 21);
            this.utxtCodeRegionDKU.TabIndex = 2;
            // 
            // txtCodeDistrict
            // 
            this.txtCodeDistrict.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtCodeDistrict.Location = new System.Drawing.Point(146, 272);
            this.txtCodeDistrict.MaxLength = 2;
            this.txtCodeDistrict.Name = "txtCodeDistrict";
            this.txtCodeDistrict.Size = new System.Drawing.Size(66, 21);
            this.txtCodeDistrict.TabIndex = 3;
            // 
            // utxtCodeDistrictDKU
            // 
            this.utxtCodeDistrictDKU.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.utxtCodeDistrictDKU.Location = new System.Drawing.Point(146, 298);
            this.utxtCodeDistrictDKU.MaxLength = 2;
            this.utxtCodeDistrictDKU.Name = "utxtCodeDistrictDKU";
            this.utxtCodeDistrictDKU.Size = new System.Drawing.Size(66, 21);
            this.utxtCodeDistrictDKU.TabIndex = 4;
            // 
            // uceYear
            // 
            this.uceYear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uceYear.Location = new System.Drawing.Point(442, 199);
            this.uceYear.Name = "uceYear";
            this.uceYear.Size = new System.Drawing.Size(106, 21);
            this.uceYear.TabIndex = 6;
            this.uceYear.ValueChanged += new System.EventHandler(this.uceYear_ValueChanged);
            // 
            // ucePeriod
            // 
            this.ucePeriod.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ucePeriod.Location = new System.Drawing.Point(442, 226);
            this.ucePeriod.Name = "ucePeriod";
            this.ucePeriod.Size = new System.Drawing.Size(106, 21);
            this.ucePeriod.TabIndex = 7;
            this.ucePeriod.ValueChanged += new System.EventHandler(this.ucePeriod_ValueChanged);
            // 
            // ultraLabel5
            // 
            this.ultraLabel5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraLabel5.AutoSize = true;
            this.ultraLabel5.Location = new System.Drawing.Point(416, 203);
            this.ultraLabel5.Name = "ultraLabel5";
            this.ultraLabel5.Size = new System.Drawing.Size(20, 14);
            this.ultraLabel5.TabIndex = 14;
            this.ultraLabel5.Text = "Рік";
            // 
            // ultraLabel6
            // 
            this.ultraLabel6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraLabel6.AutoSize = true;
            this.ultraLabel6.Location = new System.Drawing.Point(396, 230);
            this.ultraLabel6.Name = "ultraLabel6";
            this.ultraLabel6.Size = new System.Drawing.Size(40, 14);
            this.ultraLabel6.TabIndex = 15;
            this.ultraLabel6.Text = "Період";
            // 
            // uosFormType
            // 
            this.uosFormType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uosFormType.BorderStyle = (Infragistics.Win.UIElementBorderStyle)16;
            appearance2.TextHAlignAsString = "Left";
            this.uosFormType.ItemAppearance = appearance2;
            this.uosFormType.ItemOrigin = new System.Drawing.Point(1, 0);
            valueListItem1.DataValue = 0;
            valueListItem1.DisplayText = "Місячні форми";
            valueListItem2.DataValue = 1;
            valueListItem2.DisplayText = "Квартальні форми";
            valueListItem3.DataValue = 2;
            valueListItem3.DisplayText = "Річні форми";
            valueListItem4.DataValue = 3;
            valueListItem4.DisplayText = "1 півріччя форми";
            valueListItem5.DataValue = 4;
            valueListItem5.DisplayText = "9 місяців форми";
            this.uosFormType.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem1,
            valueListItem2,
            valueListItem3,
            valueListItem4,
            valueListItem5});
            this.uosFormType.ItemSpacingVertical = 3;
            this.uosFormType.Location = new System.Drawing.Point(234, 197);
            this.uosFormType.Name = "uosFormType";
            this.uosFormType.Size = new System.Drawing.Size(150, 96);
            this.uosFormType.TabIndex = 5;
            this.uosFormType.ValueChanged += new System.EventHandler(this.uosFormType_ValueChanged);
            // 
            // uteKPKV
            // 
            this.uteKPKV.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.uteKPKV.Location = new System.Drawing.Point(275, 299);
            this.uteKPKV.Name = "uteKPKV";
            this.uteKPKV.Size = new System.Drawing.Size(106, 21);
            this.uteKPKV.TabIndex = 16;
            // 
            // ultraLabel7
            // 
            this.ultraLabel7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ultraLabel7.AutoSize = true;
            this.ultraLabel7.Location = new System.Drawing.Point(230, 303);
            this.ultraLabel7.Name = "ultraLabel7";
            this.ultraLabel7.Size = new System.Drawing.Size(35, 14);
            this.ultraLabel7.TabIndex = 17;
            this.ultraLabel7.Text = "КПКВ";
            // 
            // btnCancel
            // 
            this.btnCancel.AllowFocus = false;
            this.btnCancel.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnCancel.Appearance.Options.UseFont = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(473, 298);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Скасувати";
            // 
            // btnOk
            // 
            this.btnOk.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnOk.Appearance.Options.UseFont = true;
            this.btnOk.AutoWidthInLayoutControl = true;
            this.btnOk.Location = new System.Drawing.Point(392, 298);
            this.btnOk.Name = "btnOk";
            this.btnOk.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "Експорт";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // FormExpBudget
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 333);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.uteKPKV);
            this.Controls.Add(this.ultraLabel7);
            this.Controls.Add(this.uosFormType);
            this.Controls.Add(this.ultraLabel6);
            this.Controls.Add(this.ultraLabel5);
            this.Controls.Add(this.ucePeriod);
            this.Controls.Add(this.uceYear);
            this.Controls.Add(this.utxtCodeDistrictDKU);
            this.Controls.Add(this.txtCodeDistrict);
            this.Controls.Add(this.utxtCodeRegionDKU);
            this.Controls.Add(this.txtCodeRoz);
            this.Controls.Add(this.ultraLabel4);
            this.Controls.Add(this.ultraLabel3);
            this.Controls.Add(this.ultraLabel2);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this.UGrid);
            this.MinimumSize = new System.Drawing.Size(540, 300);
            this.AcceptButton = this.btnOk;
            this.Name = "FormExpBudget";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Експорт";
            this.Load += new System.EventHandler(this.FormExpBudget_Load);
            ((System.ComponentModel.ISupportInitialize)(this.UGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodeRoz)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.utxtCodeRegionDKU)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCodeDistrict)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.utxtCodeDistrictDKU)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uceYear)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ucePeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uosFormType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uteKPKV)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Infragistics.Win.UltraWinGrid.UltraGrid UGrid;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.Misc.UltraLabel ultraLabel2;
        private Infragistics.Win.Misc.UltraLabel ultraLabel3;
        private Infragistics.Win.Misc.UltraLabel ultraLabel4;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor txtCodeRoz;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor utxtCodeRegionDKU;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor txtCodeDistrict;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor utxtCodeDistrictDKU;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor uceYear;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor ucePeriod;
        private Infragistics.Win.Misc.UltraLabel ultraLabel5;
        private Infragistics.Win.Misc.UltraLabel ultraLabel6;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet uosFormType;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor uteKPKV;
        private Infragistics.Win.Misc.UltraLabel ultraLabel7;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.SimpleButton btnOk;
    }
}
