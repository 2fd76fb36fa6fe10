using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZvitClientInterface;
using ZvitInterface;

namespace ZvitShared.Clients
{
    /// <summary>
    /// Shows the validation errors of exported XML files. "Надіслати" (Yes) means the user wants the
    /// error text sent to support; the text is in FullText.
    /// </summary>
    public class FormXMLValidationErrors : FormZBase
    {
        private readonly TextBox txtErrors = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
        private readonly Button btnSend = new Button { Text = "Надіслати", DialogResult = DialogResult.Yes, Width = 100 };
        private readonly Button btnClose = new Button { Text = "Закрити", DialogResult = DialogResult.No, Width = 100 };

        public FormXMLValidationErrors(List<ExportZDocXMLValidationException> errors)
        {
            Text = "Помилки перевірки XML-файлу";
            ClientSize = new Size(600, 320);
            StartPosition = FormStartPosition.CenterParent;
            FullText = string.Join(Environment.NewLine, errors.Select(e => e.Message));
            txtErrors.Text = FullText;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(btnClose);
            buttons.Controls.Add(btnSend);
            Controls.Add(txtErrors);
            Controls.Add(buttons);
            AcceptButton = btnSend;
            CancelButton = btnClose;
        }

        /// <summary>The messages of all errors, one a line.</summary>
        public string FullText { get; }
    }
}
