namespace ZvitClientInterface.KzForm
{
    partial class FormZKosht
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
            Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
            this.ultraLabel6 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel5 = new Infragistics.Win.Misc.UltraLabel();
            this.ucePeriod = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.uceYear = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.UGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.uosFormType = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.ucePeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uceYear)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uosFormType)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraLabel6
            // 
            this.ultraLabel6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraLabel6.AutoSize = true;
            this.ultraLabel6.Location = new System.Drawing.Point(453, 330);
            this.ultraLabel6.Name = "ultraLabel6";
            this.ultraLabel6.Size = new System.Drawing.Size(40, 14);
            this.ultraLabel6.TabIndex = 33;
            this.ultraLabel6.Text = "Період";
            // 
            // ultraLabel5
            // 
            this.ultraLabel5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraLabel5.AutoSize = true;
            this.ultraLabel5.Location = new System.Drawing.Point(473, 303);
            this.ultraLabel5.Name = "ultraLabel5";
            this.ultraLabel5.Size = new System.Drawing.Size(20, 14);
            this.ultraLabel5.TabIndex = 32;
            this.ultraLabel5.Text = "Рік";
            // 
            // ucePeriod
            // 
            this.ucePeriod.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ucePeriod.Location = new System.Drawing.Point(499, 326);
            this.ucePeriod.Name = "ucePeriod";
            this.ucePeriod.Size = new System.Drawing.Size(106, 21);
            this.ucePeriod.TabIndex = 29;
            this.ucePeriod.ValueChanged += new System.EventHandler(this.ucePeriod_ValueChanged);
            // 
            // uceYear
            // 
            this.uceYear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uceYear.Location = new System.Drawing.Point(499, 299);
            this.uceYear.Name = "uceYear";
            this.uceYear.Size = new System.Drawing.Size(106, 21);
            this.uceYear.TabIndex = 27;
            this.uceYear.ValueChanged += new System.EventHandler(this.uceYear_ValueChanged);
            // 
            // UGrid
            // 
            this.UGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.UGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            this.UGrid.Location = new System.Drawing.Point(12, 12);
            this.UGrid.Name = "UGrid";
            this.UGrid.Size = new System.Drawing.Size(593, 271);
            this.UGrid.TabIndex = 18;
            this.UGrid.Text = "ultraGrid1";
            // 
            // uosFormType
            // 
            this.uosFormType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.uosFormType.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.uosFormType.CheckedIndex = 0;
            appearance1.TextHAlignAsString = "Left";
            this.uosFormType.ItemAppearance = appearance1;
            this.uosFormType.ItemOrigin = new System.Drawing.Point(1, 0);
            valueListItem1.DataValue = 0;
            valueListItem1.DisplayText = "за довідками головного розпорядника";
            valueListItem2.DataValue = 1;
            valueListItem2.DisplayText = "за довідками МФУ";
            this.uosFormType.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem1,
            valueListItem2});
            this.uosFormType.ItemSpacingVertical = 3;
            this.uosFormType.Location = new System.Drawing.Point(12, 325);
            this.uosFormType.Name = "uosFormType";
            this.uosFormType.Size = new System.Drawing.Size(299, 42);
            this.uosFormType.TabIndex = 34;
            this.uosFormType.Text = "за довідками головного розпорядника";
            // 
            // ultraLabel1
            // 
            this.ultraLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ultraLabel1.AutoSize = true;
            this.ultraLabel1.Location = new System.Drawing.Point(12, 303);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(193, 14);
            this.ultraLabel1.TabIndex = 35;
            this.ultraLabel1.Text = "Вид експорту відповідно до довідки";
            // 
            // btnCancel
            // 
            this.btnCancel.AllowFocus = false;
            this.btnCancel.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnCancel.Appearance.Options.UseFont = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(530, 398);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 37;
            this.btnCancel.Text = "Скасувати";
            // 
            // btnOk
            // 
            this.btnOk.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnOk.Appearance.Options.UseFont = true;
            this.btnOk.AutoWidthInLayoutControl = true;
            this.btnOk.Location = new System.Drawing.Point(449, 398);
            this.btnOk.Name = "btnOk";
            this.btnOk.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 30;
            this.btnOk.Text = "Експорт";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // FormZKosht
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(617, 433);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this.uosFormType);
            this.Controls.Add(this.ultraLabel6);
            this.Controls.Add(this.ultraLabel5);
            this.Controls.Add(this.ucePeriod);
            this.Controls.Add(this.uceYear);
            this.Controls.Add(this.UGrid);
            this.Name = "FormZKosht";
            this.AcceptButton = this.btnOk;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Експорт змін до кошторису в форматі ДКСУ";
            this.Load += new System.EventHandler(this.FormZKosht_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ucePeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uceYear)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uosFormType)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Infragistics.Win.Misc.UltraLabel ultraLabel6;
        private Infragistics.Win.Misc.UltraLabel ultraLabel5;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor ucePeriod;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor uceYear;
        private Infragistics.Win.UltraWinGrid.UltraGrid UGrid;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet uosFormType;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.SimpleButton btnOk;
    }
}
