/*
 * Runs a background timer that checks for new patches and sends a once-per-day statistics report,
 * then updates the main window's update button. A static entry point creates a single shared
 * instance and starts the timer with a 5-second first interval; the first tick switches it to the
 * 5-minute period and sets up the patch-list form. Each tick runs on a timer thread under a lock,
 * stops the timer while it works, and marshals all form and toolbar changes to the UI thread
 * through Invoke. The day of the last successful report is kept in memory and in the "OSDay" user
 * config, so each firm code is reported at most once per day.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Timers;
using System.Threading;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinGrid;

using DMF.Config;
using DMF.Common;
using ZvitInterface;
using ZvitInterface.Utl;
using static ZvitInterface.ObjHelper;
using ZvitClientInterface.Client;
using Common.UI;


namespace ZvitClientInterface
{
    public class UpdaterTimer
    {
        //Окно отображения списка оновлений
        FormNewPatchesList _FrmPatches;
        /// <summary>
        /// Volatile because InitCheckRuntimeTimer writes it on the caller's thread while
        /// Timer_Elapsed reads it on a timer thread.
        /// </summary>
        private volatile bool _FirstTimeElapsed;

        /// <summary>
        /// Created lazily by InitCheckRuntimeTimer and shared by both static methods.
        /// </summary>
        static UpdaterTimer _UpdaterInstance;

        const int IntervalMinute = 60 * 1000;
        /// <summary>
        /// 5 * 60 * 1000 = 300000 ms, the period used from the second tick on.
        /// </summary>
        const int _ExtendTimeInterval = 5 * 60 * 1000;
        System.Timers.Timer _Timer;
        /// <summary>
        /// Day of the last confirmed report for _CurrentFirmEDRPOU; DateTime.MinValue means not yet
        /// sent for that firm code.
        /// </summary>
        DateTime _CurrentDay;
        string _CurrentFirmEDRPOU;

        private UpdaterTimer()
        {
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(_ExtendTimeInterval);
            // TimeSpan.Minutes of 300000 ms is 5, so the log reads a 5-minute period.
            DMF.Config.Logger.LogInfo("UpdaterTimer", $"Таймер автоматичної перевірки оновлень встановлено. Періодичність - {timeSpan.Minutes} хв.");
            _Timer = new System.Timers.Timer(_ExtendTimeInterval);
            _Timer.Elapsed += Timer_Elapsed;
            // The patch form is created once per instance and reused by every tick.
            _FrmPatches = Globals.MainWindow.CreateForm<FormNewPatchesList>();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The tick is skipped rather than delayed; because the timer is left running, the
            // check repeats one period later.
            if (Globals.WaitCount > 0)
            {
                // Блокируем отправку статистики пока идет обмен
                return;
            }
            // The lock keeps a tick that is still running from overlapping the next one, since
            // timer events arrive on pool threads.
            lock (this)
            {
                bool firstTimeStart = false;
                // Only the first tick after each InitCheckRuntimeTimer call gets here; it replaces
                // the 5-second start interval with the 5-minute period.
                if (!_FirstTimeElapsed)
                {
                    _FirstTimeElapsed = true;
                    _Timer.Interval = _ExtendTimeInterval;
                    firstTimeStart = true;
                }
                // The timer is stopped for the duration of the network calls and restarted in
                // finally only if it was running, so slow calls cannot queue up further ticks.
                bool oldEnabled = _Timer.Enabled; 
                try
                {
                    if (oldEnabled)
                    {
                        _Timer.Stop();
                    }
                    SendOSDayStat();
                    string patchInfo;
                    // The boolean tells the service whether the client runs in 1C mode; patchInfo
                    // is read but not used afterwards.
                    if (BlockResourceInterface.HasNewPatches(Globals.UserID, Globals.InteropMode == PrgInteropMode.App1C, out patchInfo))
                    {
                        if (firstTimeStart)
                        {
                            // The form is initialised only once per start, and later ticks just
                            // refresh it.
                            Globals.MainWindow.InitUpdatePatchForm(_FrmPatches);
                        }
                        // Invoke runs the refresh on the form's UI thread, because this method
                        // runs on a timer thread.
                        _FrmPatches.Invoke(new RefreshPatchEventHandler(FormNewPatchesList.RefreshData), _FrmPatches);
                        // The icon is set through the main form, because the patch form loses its
                        // handle when its dialog closes.
                        Globals.MainForm.Invoke(new Action<int>(AmtUpdateIcon), 1);
                    }
                }
                catch
                {
                }
                finally
                {
                    if (oldEnabled)
                    {
                        _Timer.Start();
                    }
                }
            }
        }
        /// <summary>
        /// Resolved from the environment's provider on every access; the as cast gives null if the
        /// returned object is not an IBlockResource.
        /// </summary>
        public IBlockResource BlockResourceInterface
        {
            get 
            {
                return DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IBlockResource)) as IBlockResource;
            }
        }


        /// <summary>
        /// Sends the daily report at most once per day per firm code and does nothing in 1C mode.
        /// If getting hardware identifiers or sending fails, nothing is recorded, so the next tick
        /// tries again.
        /// </summary>
        private void SendOSDayStat()
        {
            if (Globals.InteropMode == PrgInteropMode.App1C)
            {
                return;
            }
            // A change of current firm code resets the remembered day so that the new firm gets
            // its own report.
            if (_CurrentFirmEDRPOU != Globals.CurrentFirmEDRPOU)
            {
                _CurrentFirmEDRPOU = Globals.CurrentFirmEDRPOU;
                _CurrentDay = DateTime.MinValue;
            }
            if (_CurrentDay == DateTime.Today)
            {
                return;
            }
            try
            {
                Dictionary<string, string> cfg = UserConfig.GetConfig("OSDay");
                string val;
                long valueDayStat;
                // The config stores Today.Ticks per firm code; if a stored value equals today's
                // ticks (for example after a restart on the same day), the report is treated as
                // already sent and only the in-memory day is updated.
                if (cfg.TryGetValue(Globals.CurrentFirmEDRPOU, out val) && long.TryParse(val, out valueDayStat))
                {
                    if (valueDayStat == DateTime.Today.Ticks)
                    {
                        _CurrentDay = DateTime.Today;
                        return;
                    }
                }
                string hwid;
                string cpuId;
                string volumeId;
                string netId;
                if (!VMProtect.GetHWID(out hwid, out cpuId, out volumeId, out netId))
                {
                    return;
                }
                if (!GetLinckNunber.SendOSDayStat(Globals.UserID, Globals.CurrentFirmEDRPOU, Globals.CurrentFirmDept, VMProtect.GetOsName(), hwid, cpuId, netId))
                {
                    return;
                }
                // The memory and the config are updated only after a successful send, which keeps
                // unsent days eligible for retry.
                _CurrentDay = DateTime.Today;
                cfg[Globals.CurrentFirmEDRPOU] = DateTime.Today.Ticks.ToString();
                UserConfig.SaveConfig("OSDay", cfg);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Redraws the update button for the value passed in: a positive value selects the "run"
        /// icon set, and zero or less restores the plain one. Outside 1C mode, 36-pixel SVG images
        /// are used for the normal and the hover/pressed states. In 1C mode a single 16-pixel
        /// bitmap is used, and resRunFill stays null.
        /// </summary>
        private void AmtUpdateIcon(int AmpUpd)
        {
            Image resRun=null, resRunFill = null;
            if (Globals.InteropMode != PrgInteropMode.App1C)
            {
                resRun = AmpUpd != 0 ? ImageHelper.GetBitmapFromSvg("ToolBar", "update_patch_run", 36) : ImageHelper.GetBitmapFromSvg("ToolBar", "update_patch", 36);
                resRunFill = AmpUpd != 0 ? ImageHelper.GetBitmapFromSvg("ToolBar", "update_patch_run_Fill", 36) : ImageHelper.GetBitmapFromSvg("ToolBar", "update_patch_Fill", 36);
            }
            else
            {
                resRun = ImageHelper.GetBitmap("ToolBar1C", "update_patch", 16);
            }
           
            ButtonTool updateTool = Globals.MainWindow.GetButtonToolByName("update_patch");
            // Nothing changes if the image could not be loaded or the toolbar has no
            // "update_patch" button.
            if (resRun == null || updateTool == null)
            {
                return;
            }

            if (AmpUpd > 0)
            {
                string strInt = Convert.ToString(AmpUpd);
                if (updateTool != null)
                {
                    int intAmp = 19;

                    // A disabled button gets a grayscale copy and a smaller mark font, 15 px
                    // instead of 19 px.
                    if (!updateTool.SharedProps.Enabled)
                    {
                        resRun = makeGrayScale(resRun as Bitmap);
                        intAmp = 15;
                    }

                    // Only the 1C icon gets a red "!" drawn at (6,2), since it has no separate
                    // "run" image.
                    if (Globals.InteropMode == PrgInteropMode.App1C)
                    {
                        using (Graphics g = Graphics.FromImage(resRun))
                        {
                            Font ft = new Font(FontFamily.GenericSansSerif, intAmp, FontStyle.Bold, GraphicsUnit.Pixel);
                            SolidBrush whiteBrush = new SolidBrush(Color.Red);
                            Point point = new Point(6, 2);
                            g.DrawString("!", ft, whiteBrush, point);
                        }
                    }                   

                    if (updateTool.SharedProps.Enabled)
                    {
                        updateTool.SharedProps.AppearancesSmall.Appearance.Image = resRun;
                        updateTool.SharedProps.AppearancesSmall.HotTrackAppearance.Image = resRunFill;
                        updateTool.SharedProps.AppearancesSmall.PressedAppearance.Image = resRunFill;
                    }
                    else
                    {
                        // For a disabled button, a 1x1 bitmap takes the place of the normal image
                        // and the real icon is shown centred as the disabled background, with a
                        // tooltip saying there are updates.
                        Image img = new Bitmap(1, 1);
                        updateTool.SharedProps.AppearancesSmall.Appearance.Image = img;
                        updateTool.SharedProps.AppearancesSmall.Appearance.ImageBackgroundDisabled = resRun;
                        updateTool.SharedProps.AppearancesSmall.Appearance.ImageBackgroundStyle = ImageBackgroundStyle.Centered;
                        updateTool.SharedProps.AppearancesSmall.HotTrackAppearance.Image = resRun;
                        updateTool.SharedProps.AppearancesSmall.PressedAppearance.Image = resRun;
                        var toolTip = "Є оновлення";
                        updateTool.SharedProps.ToolTipText = toolTip;
                    }
                    Globals.MainWindow.RefreshView(false);
                }
            }
            else
            {
                // Reached for values of zero or less; in 1C mode the hover and pressed images are
                // set to null here.
                updateTool.SharedProps.AppearancesSmall.Appearance.Image = resRun;
                updateTool.SharedProps.AppearancesSmall.HotTrackAppearance.Image = resRunFill;
                updateTool.SharedProps.AppearancesSmall.PressedAppearance.Image = resRunFill;
            }
            
        }

        /// <summary>
        /// Returns a new bitmap of the same size; each pixel takes the plain average of R, G and B
        /// and keeps its alpha, e.g. (200,100,0) becomes (100,100,100). The source image is not
        /// changed.
        /// </summary>
        private Bitmap makeGrayScale(Bitmap origImg)
        {
            Bitmap grayScale = new Bitmap(origImg.Width, origImg.Height);
            for (int i = 0; i < origImg.Width; i++)
            {
                for (int j = 0; j < origImg.Height; j++)
                {
                    Color c = origImg.GetPixel(i, j);
                    int avg = (c.R + c.G + c.B) / 3;
                    Color newC = Color.FromArgb(c.A, avg, avg, avg);
                    grayScale.SetPixel(i, j, newC);
                }
            }
            return grayScale;
        }
        /// <summary>
        /// Stops the shared timer if one exists; the instance and its form are kept for a later
        /// InitCheckRuntimeTimer.
        /// </summary>
        public static void StopCheckForNewPatches()
        {
            if (_UpdaterInstance != null)
            {
                _UpdaterInstance._Timer.Stop();
            }
        }
        /// <summary>
        /// Creates the shared instance on first call and (re)starts checking; every call resets the
        /// first-tick flag, so the patch form is initialised again on the next tick.
        /// </summary>
        public static void InitCheckRuntimeTimer()
        {

            if (Globals.Ctx != null && Globals.Ctx.IsUnifiedAutoProc) // Если форма была запущена из UnifiedAutoProc
            {
                return;
            }

            if (_UpdaterInstance == null)
            {
                _UpdaterInstance = new UpdaterTimer();
            }
            _UpdaterInstance._FirstTimeElapsed = false;
            // The first check comes 5 seconds after start; Timer_Elapsed then switches to the
            // 5-minute period.
            _UpdaterInstance._Timer.Interval = 5 * 1000;
            _UpdaterInstance._Timer.Start();
        }
    }
}
