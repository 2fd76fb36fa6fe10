// The example: sets up the stand-ins the way the main program would (server, main window, user, firm)
// and runs the main window; its button opens a message box of the library over it.
using System;
using System.IO;
using System.Windows.Forms;
using DMF.Config;
using ZvitClientInterface;
using ZvitClientInterface.Client;

namespace Example
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var server = new Server.AppServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleData.xml"));
            DMFEnvironment.CurrEnvironment = new DMFEnvironment { Provider = server };
            var window = new Host.MainWindow();
            Globals.MainWindow = window;
            Globals.UserID = 1;
            Globals.UserLogin = "admin";
            Globals.Ctx = new ZvitShared.Helpers.Ctx(1, "admin", 1);
            Globals.LoadOrgParams(1);
            window.Text = Globals.CurrentFirmName;
            var button = new Button { Text = "Повідомлення", Dock = DockStyle.Top };
            button.Click += (s, e) => MsgBox.Show("Фірму завантажено: " + Globals.CurrentFirmName, "Приклад",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            window.Controls.Add(button);
            Application.Run(window);
        }
    }
}
