/*
 * Modal prompt whose choice comes back only through DialogResult: Yes from the first button or
 * Enter, Ignore from the middle button, and Cancel from the last button or Escape. The title is
 * Globals.PrgName when isMedoc is true.
 */
using System.Drawing;
using System.Windows.Forms;
using ZvitClientInterface.Client;

namespace ZvitClientInterface
{
    /// <summary>
    /// Asks whether to remove the .NET 6 runtimes found on the computer: Yes (open the list of
    /// installed programs), Ignore (ask again later) or Cancel.
    /// </summary>
    public class FormRemovalNet6 : Form
    {
        private Label lblText;
        private Button btnYes;
        private Button btnLater;
        private Button btnCancel;

        public FormRemovalNet6(bool isMedoc)
        {
            InitializeComponent();
            Text = isMedoc ? Globals.PrgName : "Видалення .NET 6";
        }

        private void InitializeComponent()
        {
            this.lblText = new Label();
            this.btnYes = new Button();
            this.btnLater = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblText
            // 
            this.lblText.Location = new Point(12, 12);
            this.lblText.Size = new Size(456, 60);
            this.lblText.Text = "На комп’ютері знайдено середовище .NET 6, встановлене разом з програмою. Воно більше не потрібне і не отримує оновлень безпеки.\r\nВидалити його зараз (відкриється перелік встановлених програм)?";
            // 
            // btnYes
            // 
            this.btnYes.DialogResult = DialogResult.Yes;
            this.btnYes.Location = new Point(138, 84);
            this.btnYes.Size = new Size(100, 23);
            this.btnYes.Text = "Видалити";
            // 
            // btnLater
            // 
            this.btnLater.DialogResult = DialogResult.Ignore;
            this.btnLater.Location = new Point(248, 84);
            this.btnLater.Size = new Size(120, 23);
            this.btnLater.Text = "Нагадати пізніше";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(378, 84);
            this.btnCancel.Size = new Size(90, 23);
            this.btnCancel.Text = "Скасувати";
            // 
            // FormRemovalNet6
            // 
            this.AcceptButton = this.btnYes;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(480, 119);
            this.Controls.AddRange(new Control[] { this.lblText, this.btnYes, this.btnLater, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
