using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DMF.Config;
using ZvitClientInterface.Client;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZvitClientInterface.Tests
{
    /// <summary>
    /// Sets the library up as the main program does (server, main window, user, firm) on one UI thread,
    /// and runs each test's body there, so that modal dialogs and Invoke work as in the program.
    /// </summary>
    public static class TestEnv
    {
        private static Form _invoker;
        private static Exception _answerError;
        private static readonly System.Collections.Generic.List<System.Windows.Forms.Timer> _answers = new System.Collections.Generic.List<System.Windows.Forms.Timer>();
        public static Server.AppServer Server { get; private set; }
        public static Host.MainWindow Window { get; private set; }

        private static void Start()
        {
            if (_invoker != null)
                return;
            // The user's local storage (%APPDATA%) of a test run is a fresh folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", TempDir("appdata"));
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                _invoker = new Form();
                _invoker.CreateControl();
                var handle = _invoker.Handle;
                Window = new Host.MainWindow();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
        }

        /// <summary>A fresh server from the sample data, the main window, user 1 and firm 1.</summary>
        public static void Reset()
        {
            Server = new Server.AppServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleData.xml"));
            DMFEnvironment.CurrEnvironment = new DMFEnvironment { Provider = Server };
            Globals.MainWindow = Window;
            Globals.UserID = 1;
            Globals.UserLogin = "admin";
            Globals.Ctx = new ZvitShared.Helpers.Ctx(1, "admin", 1);
            // The session's caches belong to the previous server.
            SubSystemAccess.ResetCache();
            ZvitShared.Helpers.CtxDetached.ClearCache();
            Globals.LoadOrgParams(1);
        }

        /// <summary>Runs the body on the UI thread with a fresh environment; its exception fails the test.</summary>
        public static void Run(Action body)
        {
            Start();
            Exception error = null;
            _invoker.Invoke(new Action(() =>
            {
                // A dialog left without an answer is closed after two minutes, and the test fails.
                var watchdog = new System.Windows.Forms.Timer { Interval = 120000 };
                watchdog.Tick += (s, e) =>
                {
                    watchdog.Stop();
                    _answerError = new TimeoutException("A dialog was left without an answer.");
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        f.Close();
                };
                try
                {
                    _answerError = null;
                    watchdog.Start();
                    Reset();
                    body();
                    if (_answerError != null)
                        throw _answerError;
                }
                catch (Exception e)
                {
                    // A failing answer is the cause of what failed after it.
                    error = _answerError ?? e;
                }
                finally
                {
                    watchdog.Dispose();
                    // Answers whose form never showed don't reach into the next test.
                    _answers.ForEach(t => t.Dispose());
                    _answers.Clear();
                }
            }));
            if (error != null)
                throw new Exception(error.Message, error);
        }

        /// <summary>When a form of type T shows (on the UI thread), answers it once with the action.</summary>
        public static void Answer<T>(Action<T> action) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            _answers.Add(timer);
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                timer.Stop();
                timer.Dispose();
                _answers.Remove(timer);
                try
                {
                    action(form);
                }
                catch (Exception error)
                {
                    // A failing answer closes the dialog, and the test fails with it.
                    _answerError = error;
                    form.Close();
                }
            };
            timer.Start();
        }

        /// <summary>Pumps the UI thread's messages until the condition holds or the time runs out.</summary>
        public static bool PumpUntil(Func<bool> done, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        /// <summary>
        /// A mouse click on the control's centre, as a user makes it: the point must lie in its form's client area
        /// and reach the control down through the visible controls at that point.
        /// </summary>
        public static void ClickCentre(Control c)
        {
            Form form = c.FindForm();
            Point screen = c.PointToScreen(new Point(c.Width / 2, c.Height / 2));
            Point p = form.PointToClient(screen);
            Xunit.Assert.True(form.ClientRectangle.Contains(p), c.Name + " at " + p + " is outside " + form.ClientRectangle);
            Control hit = form;
            for (Control child; (child = hit.GetChildAtPoint(hit.PointToClient(screen), GetChildAtPointSkip.Invisible)) != null; )
                hit = child;
            Xunit.Assert.Same(c, hit);
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }

        /// <summary>The elements the grid draws when it is painted now.</summary>
        public static System.Collections.Generic.List<Infragistics.Win.UIElement> Drawn(Infragistics.Win.UltraWinGrid.UltraGrid grid)
        {
            grid.Refresh();
            Application.DoEvents();
            var all = new System.Collections.Generic.List<Infragistics.Win.UIElement>();
            void Walk(Infragistics.Win.UIElement e)
            {
                all.Add(e);
                e.ChildElements.ForEach(Walk);
            }
            Walk(grid.DisplayLayout.UIElement);
            return all;
        }

        public static string TempDir(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "zvit-tests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
