/*
 * Fixed-size dialog with a message label and one button whose DialogResult is OK, so pressing it
 * closes a modal showing with OK. DialogRetry treats any result other than Retry as a request to
 * stop, and only code that sets DialogResult can produce Retry.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using DMF.Config;

namespace ZvitClientInterface
{
    public class RetryMessageBox : Form
    {
        private IContainer components;
        private Button btOk;
        private Label lblMessage;

        public RetryMessageBox()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            CenterToParent();
        }

        public string Message
        {
            set
            {
                // Write-only; the text goes straight to the label and cannot be read back through
                // this property.
                lblMessage.Text = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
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
            this.btOk = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btOk
            // 
            this.btOk.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOk.Location = new System.Drawing.Point(47, 94);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(185, 23);
            this.btOk.TabIndex = 0;
            this.btOk.Text = "Завершити програму";
            this.btOk.UseVisualStyleBackColor = true;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.lblMessage.Location = new System.Drawing.Point(13, 13);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(255, 73);
            this.lblMessage.TabIndex = 2;
            this.lblMessage.Text = "label1";
            // 
            // MessageBoxEx
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(280, 124);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageBoxEx";
            this.Text = "-";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
