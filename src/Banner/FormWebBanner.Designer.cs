using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using ZvitInterface;

namespace ZvitClientInterface.Banner
{
	public class FormWebBanner : Form
	{
		private System.ComponentModel.IContainer components = null;
		private string _url = string.Empty;

		public FormWebBanner()
		{
			InitializeComponent();

            string userDataFolder = DataFolders.AppData;

			this.webBrowser.CreationProperties = new Microsoft.Web.WebView2.WinForms.CoreWebView2CreationProperties { UserDataFolder = userDataFolder };
			this.webBrowser.CoreWebView2InitializationCompleted += (sender, args) =>
			{
				if (args.IsSuccess == false)
				{
					MsgBox.Show("Неможливо відобразити вміст через відсутність прав на запис у " + userDataFolder + "\r\nЗверніться до системного адміністратора для налаштування доступу.");
					DialogResult = DialogResult.Abort;
					return;
				}

				this.webBrowser.CoreWebView2.Settings.IsStatusBarEnabled = false;
				this.webBrowser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
			};

			DMF.Common.WinApi.GetSystemDPI(out _, out var dpiY);

			this.webBrowser.ZoomFactor = (double)96 / dpiY;

			this.webBrowser.NavigationStarting += webBrowser_Navigating;
		}

		public static void RunBanner10p()
		{
			Run("help\\banner10p.html", 510, 330);
		}

		public static DialogResult Run(string fileName)
		{
			DialogResult ret = DialogResult.OK;

			string fullName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

			if (!File.Exists(fullName))
			{
				fullName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help\\" + fileName);
			}

			if (!File.Exists(fullName))
			{
				return DialogResult.Abort;
			}

			string url = "file://" + fullName;

			Utils.RunInMainThread(new ThreadStart(() =>
				{
					Application.DoEvents();
					using (FormWebBanner form = new FormWebBanner())
					{
						form._url = url;
						ret = form.ShowDialog();
					}
				}));
			return ret;
		}

		public static DialogResult Run(string fileName, int width, int height)
		{
            if (!DMF.Config.InstallHelper.CheckIsWebView2RuntimeInstalled())
			{
					MsgBox.Show("Для коректного показу інформації про термін дії ліцензії на модулі програми необхідно встановити компонент WebView2 Runtime.\r\n Для встановлення:\r\n - запустіть офіційний web-інсталятор з каталогу " + AppDomain.CurrentDomain.BaseDirectory + @"install\WebView2, або" +
							"\r\n - самостійно завантажте інсталятор з офіційного сайту Microsoft.",
							"Увага!", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return DialogResult.Abort;
			}
      
            // Проверка доступа к каталогу WebView2 для кеширования 
            string dir = DataFolders.AppData;

            bool dirIsAvailable = false;
			try
			{
				using (var file = System.IO.File.Create(System.IO.Path.Combine(dir, System.IO.Path.GetRandomFileName()), 1, System.IO.FileOptions.DeleteOnClose))
				{
					dirIsAvailable = true;
				}
			}
			catch (Exception)
			{
				dirIsAvailable = false;
			}

			if (!dirIsAvailable)
			{
				MsgBox.Show("Неможливо відобразити вміст через відсутність прав на запис у " + dir + "\r\nЗверніться до системного адміністратора для налаштування доступу.");
				return DialogResult.Abort;
			}
            
            string fullName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

			if (!File.Exists(fullName))
			{
				fullName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help\\" + fileName);
			}

			if (!File.Exists(fullName))
			{
				return DialogResult.Abort;
			}

			string url = "file://" + fullName;

			using (FormWebBanner form = new FormWebBanner())
			{
				form._url = url;
				form.SetSize(width, height);
				return form.ShowDialog();
			}
		}

		private void SetSize(int width, int height)
		{
			this.Width = width;
			this.Height = height;
		}

		private void FormWebBanner_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				this.DialogResult = DialogResult.Cancel;
			}
		}
		private void webBrowser_Navigating(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs e)
		{

            string url = e.Uri.ToUpper();

			if (url.StartsWith("MEDOC://GEN"))
			{
				e.Cancel = true;
				DialogResult = DialogResult.OK;
			}
			else if (url.StartsWith("MEDOC://NEXTIME"))
			{
				e.Cancel = true;
				DialogResult = DialogResult.Retry;
			}
			else if (url.StartsWith("MEDOC://CLOSE"))
			{
				e.Cancel = true;
				DialogResult = DialogResult.Retry;
			}

		}

		private void FormWebBanner_Load(object sender, EventArgs e)
		{
			try
			{
				if (File.Exists(_url.Substring("file://".Length)))
				{
					webBrowser.Source = new Uri(_url);
				}
				else
				{
					DialogResult = DialogResult.Abort;
					return;
				}
			}
			catch
			{
				DialogResult = DialogResult.Abort;
				return;
			}
		}

		private void webBrowser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				this.DialogResult = DialogResult.Cancel;
			}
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
			this.webBrowser = new Microsoft.Web.WebView2.WinForms.WebView2();
			this.SuspendLayout();
			// 
			// webBrowser
			// 
			this.webBrowser.Dock = DockStyle.Fill;
			this.webBrowser.Location = new System.Drawing.Point(0, 0);
			this.webBrowser.Margin = new Padding(0);
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.PreviewKeyDown += webBrowser_PreviewKeyDown;
			this.webBrowser.Size = new System.Drawing.Size(515, 609);
			this.webBrowser.TabIndex = 0;
			// 
			// FormWebBanner
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(515, 609);
			this.Controls.Add(this.webBrowser);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "FormWebBanner";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Load += FormWebBanner_Load;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormWebBanner_KeyDown);
			this.ResumeLayout(false);
		}

		private Microsoft.Web.WebView2.WinForms.WebView2 webBrowser;
	}
}
