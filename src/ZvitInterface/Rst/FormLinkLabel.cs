/*
 * Shows a fixed-size modal dialog, centred on the screen, with a message, a clickable link and an
 * OK button. The constructor is private, so ShowForm is the only way in, and it disposes the form
 * once the dialog closes.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace ZvitInterface.Rst
{
    /// <summary>A message with a link the user can open (e.g. where to download a missing component).</summary>
    public class FormLinkLabel : Form
    {
        private FormLinkLabel(string text, string link)
        {
            Text = "Повідомлення";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(420, 130);

            // The label keeps this fixed size, so a long message wraps inside 396 by 48 pixels.
            Label lbl = new Label { Text = text, Location = new Point(12, 12), Size = new Size(396, 48) };
            LinkLabel lnk = new LinkLabel { Text = link, Location = new Point(12, 64), Size = new Size(396, 20) };
            lnk.LinkClicked += (s, e) => Process.Start(link);
            Button btn = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(333, 96) };

            Controls.AddRange(new Control[] { lbl, lnk, btn });
            // Enter presses OK, and the button's DialogResult closes the dialog with OK without
            // needing a click handler.
            AcceptButton = btn;
        }

        public static void ShowForm(string text, string link)
        {
            using (FormLinkLabel f = new FormLinkLabel(text, link))
                f.ShowDialog();
        }
    }
}
