using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZvitClientInterface.Banner
{
	public class FormFreeReissueBanner : Form
	{
		private System.ComponentModel.IContainer components = null;

		public FormFreeReissueBanner()
		{
			this.InitializeComponent();
		}

		private void ultraButton1_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void btClose_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void FormFreeReissue_MouseClick(object sender, MouseEventArgs e)
		{
			Rectangle r = new Rectangle(this.ClientRectangle.Right - 52, 0, 52, 52);
			if (r.Contains(e.Location))
			{
				this.DialogResult = DialogResult.Cancel;
			}
		}

		private void ultraButton1_Click_1(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFreeReissueBanner));
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			this.ultraButton1 = new Infragistics.Win.Misc.UltraButton();
			this.SuspendLayout();
			// 
			// ultraButton1
			// 
			this.ultraButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			appearance1.BackColor = System.Drawing.Color.Transparent;
			appearance1.BackColor2 = System.Drawing.Color.Transparent;
			appearance1.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
			appearance1.ImageBackground = ((System.Drawing.Image)(resources.GetObject("appearance1.ImageBackground")));
			this.ultraButton1.Appearance = appearance1;
			this.ultraButton1.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
			this.ultraButton1.Font = new System.Drawing.Font("Verdana", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
			this.ultraButton1.Location = new System.Drawing.Point(268, 249);
			this.ultraButton1.Name = "ultraButton1";
			this.ultraButton1.ShowFocusRect = false;
			this.ultraButton1.ShowOutline = false;
			this.ultraButton1.Size = new System.Drawing.Size(171, 58);
			this.ultraButton1.TabIndex = 1;
			this.ultraButton1.UseAppStyling = false;
			this.ultraButton1.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
			this.ultraButton1.UseHotTracking = Infragistics.Win.DefaultableBoolean.False;
			this.ultraButton1.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.ultraButton1.Click += new System.EventHandler(this.ultraButton1_Click_1);
			// 
			// FormFreeReissueBanner
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.BackgroundImageLayout = ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size(930, 374);
			this.Controls.Add(this.ultraButton1);
			this.DoubleBuffered = true;
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormFreeReissueBanner";
			this.StartPosition = FormStartPosition.CenterParent;
			this.MouseClick += new MouseEventHandler(this.FormFreeReissue_MouseClick);
            
            this.ResumeLayout(false);
		}

		private Infragistics.Win.Misc.UltraButton ultraButton1;
	}
}
