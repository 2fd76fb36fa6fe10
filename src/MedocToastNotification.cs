/*
 * Shows a system-tray balloon notification with the application's icon, taking care to run on the
 * main form's thread. A temporary NotifyIcon is created for each message and disposed when the
 * balloon is clicked or closed, or when showing it fails. Nothing is shown in background-process
 * interop mode. Errors are logged, not thrown.
 */
using System;
using System.Windows.Forms;
using DMF.Config;
using ZvitClientInterface.Client;
using ZvitInterface;

namespace ZvitClientInterface
{
    public class MedocToastNotification
    {
        /// <summary>
        /// Display time in milliseconds passed to ShowBalloonTip.
        /// </summary>
        private const int timeoutMs = 5000;

        private delegate void ShowToastNotificationDelegate(string header, string body);

        private static void Show(string header, string body)
        {
            try
            {
                // In background-process mode no tray icon is created at all.
                if (Globals.InteropMode == PrgInteropMode.BackgroundProcess)
                {
                    return;
                }

                // Ensure body is not null to avoid issues when assigning to notifyIcon.BalloonTipText
                string bodyText = body ?? string.Empty;

                // prepare path and icons
                string exePath = Application.ExecutablePath;
                System.Drawing.Icon extractedIcon = null;
                NotifyIcon notifyIcon = null;

                try
                {
                    // try to extract application icon from executable
                    try
                    {
                        // If the icon can't be extracted, the system application icon is used
                        // instead.
                        extractedIcon = System.Drawing.Icon.ExtractAssociatedIcon(exePath);
                    }
                    catch
                    {
                        extractedIcon = null;
                    }

                    notifyIcon = new NotifyIcon
                    {
                        Icon = extractedIcon ?? System.Drawing.SystemIcons.Application,
                        Visible = true,
                        BalloonTipIcon = ToolTipIcon.Info,
                        BalloonTipTitle = header ?? string.Empty
                    };

                    notifyIcon.BalloonTipText = bodyText;

                    // dispose notifyIcon when ballon closed or clicked
                    notifyIcon.BalloonTipClicked += (s, e) => NotifyIconDispose(notifyIcon, extractedIcon);
                    notifyIcon.BalloonTipClosed += (s, e) => NotifyIconDispose(notifyIcon, extractedIcon);

                    notifyIcon.ShowBalloonTip(timeoutMs);
                }
                catch
                {
                    // if showing failed - cleanup and rethrow to outer catch
                    NotifyIconDispose(notifyIcon, extractedIcon);
                    // The outer catch then logs the failure.
                    throw;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(nameof(MedocToastNotification), e);
            }
        }

        /// <summary>
        /// Hides the icon before disposing it. Each step swallows its own errors, so cleanup can't
        /// throw back into the caller or an event handler.
        /// </summary>
        private static void NotifyIconDispose(NotifyIcon notifyIcon, System.Drawing.Icon extractedIcon)
        {
            try
            {
                if (notifyIcon != null)
                {
                    notifyIcon.Visible = false;
                    notifyIcon.Dispose();
                }
            }
            catch { }

            try { extractedIcon?.Dispose(); } catch { }
        }

        public static void SafeShow(string header, string body)
        {
            // Off the main form's thread, the call is marshalled with Invoke and waits for Show to
            // finish. If the form is null, disposing or disposed, Show runs directly on the
            // current thread.
            if (Globals.MainForm != null && Globals.MainForm.InvokeRequired && !Globals.MainForm.Disposing && !Globals.MainForm.IsDisposed)
            {
                Globals.MainForm.Invoke(new ShowToastNotificationDelegate(Show), header, body);
                return;
            }

            Show(header, body);
        }
    }
}
