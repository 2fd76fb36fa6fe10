/*
 * Reports lost or failed server connections to the user and tracks whether the client should stop
 * retrying. ShowDialog queues one retry box onto the main form's UI thread and returns before the
 * user answers; the answer arrives later through the shared termination flag. Close dismisses a
 * pending box as if Retry were chosen and re-arms the connection-lost notice. ShowMessage is the
 * fatal path: it shows a stop message once and then normally exits the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net.Sockets;
using DMF.Config;
using DMF.Sink.Client;
using ZvitClientInterface.Client;
using ZvitClientInterface.Properties;

namespace ZvitClientInterface
{
    public class DialogRetry : IDialogRetry
    {
        public static bool Connected = false;
        /// <summary>
        /// Non-null while a retry box is queued or open, which keeps ShowDialog from stacking a
        /// second box and lets Close dismiss the current one.
        /// </summary>
        private RetryMessageBox _MsgBox;
        private bool _Terminate;
        private bool _ConnectionLostCalled;
        
        public bool ConnectionLostCalled
        {
            get { return _ConnectionLostCalled; }
        }
        
        /// <summary>
        /// Fills a resource template with the remote_server environment value, which is null if
        /// absent, and appends the exception text; a socket timeout replaces the whole text with a
        /// message naming that server string.
        /// </summary>
        private string GetMessage(Exception ex)
        {
            object a;
            ((IDictionary<string, object>)DMFEnvironment.CurrEnvironment).TryGetValue("remote_server", out a);
            var msg = String.Format(Connected ? Resource.ConnectionLost : Resource.ConnectionImposible, a) + Environment.NewLine + ex.Message;
            var socketEx = ex as SocketException;
            if (socketEx != null && socketEx.SocketErrorCode == SocketError.TimedOut)
            {
                msg = String.Format("Неправильно вказана строка підключення до серверу: {0}", a);
            }
            return msg;
        }

        public bool ShowDialog(Exception ex)
        {
            if (Terminate)
                return false;

            if (!_ConnectionLostCalled && Globals.OnConnectionLost != null)
                if (Globals.OnConnectionLost())
                    _ConnectionLostCalled = true;
            
            if (_MsgBox == null)
            {
                var form = Globals.MainForm;
                if (form == null || !form.IsHandleCreated)
                    return false;
                if (form.IsDisposed || form.Disposing)
                {
                    Terminate = true;
                    return false;
                }
                // The box runs modally on the UI thread, so true here only means a box was queued;
                // the user's choice reaches callers through Terminate on later calls.
                form.BeginInvoke((MethodInvoker)(() =>
                    {
                        if (_MsgBox == null)
                        {
                            var box = new RetryMessageBox();
                            _MsgBox = box;
                            _MsgBox.Text = "Помилка з'єднання";
                            _MsgBox.Message = GetMessage(ex);
                            // Any result other than Retry, including closing the box, ends
                            // retrying; the field is set directly, so OnTerminate is not raised.
                            _Terminate = (box.ShowDialog() != DialogResult.Retry);
                            // Clears the field only if Close has not already replaced or cleared
                            // it while the box was open.
                            if (_MsgBox == box)
                                _MsgBox = null;
                        }
                        return;
                    }));
                Application.DoEvents();
            }
            return true;
        }
        
        public void ShowMessage(Exception ex)
        {
            if (!_ConnectionLostCalled)
            {
                lock (this)
                {
                    if (!_ConnectionLostCalled && !Terminate)
                    {
                        _ConnectionLostCalled = true;
                        MessageBox.Show(GetMessage(ex), "Помилка з'єднання", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        // After the message the process exits with code 0, unless the lower-cased
                        // executable path contains connectionsetup.
                        if (!Process.GetCurrentProcess().MainModule.FileName.ToLower().Contains("connectionsetup"))
                        {
                            Environment.Exit(0);
                        }
                    }
                }
            }
        }

        public void Close()
        {
            if (_MsgBox != null)
            {
                // Setting DialogResult closes the modal box, so ShowDialog's callback sees Retry
                // and leaves _Terminate false.
                Globals.MainForm.BeginInvoke((MethodInvoker)(() =>
                {
                    if (_MsgBox != null)
                        _MsgBox.DialogResult = DialogResult.Retry;
                    _MsgBox = null;
                    return;
                }));
                Application.DoEvents();
            }
            _ConnectionLostCalled = false;
        }
        
        public void Refresh()
        {
            Application.DoEvents();
        }

        public bool Terminate
        {
            get 
            {
                // A disposed or disposing main form latches termination without raising
                // OnTerminate.
                var form = Globals.MainForm;
                if (form != null)
                    if (form.IsDisposed || form.Disposing)
                        _Terminate = true;
                return _Terminate;
            }
            set
            {
                _Terminate = value;
                if (value && Globals.OnTerminate != null)
                    Globals.OnTerminate();
            }
        }
    }
}
