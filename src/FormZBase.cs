/*
 * Base form that refuses a second live instance of the same derived form type, drains queued
 * keyboard and mouse input around showing and closing, and adjusts window style, icon and F1 help.
 * OnLoad registers each form in a per-type table of weak references. A duplicate cancels and
 * closes itself, and the Show and ShowDialog overloads then dispose it instead of displaying it.
 * The registration is removed on close or disposal unless the form was the blocked duplicate. In
 * M1C interop mode the minimize box, icon and window styling differ, and theme removal is skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Common.UI;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DMF.Common;
using Infragistics.Win.Misc;
using ZvitClientInterface.Client;
using ZvitInterface;

namespace ZvitClientInterface
{
    public class FormZBase : XtraForm
    {
        const int DWMWA_WINDOW_CORNER_PREFERENCE = 33; // metatag to change corners
        const int DWMWA_BORDER_COLOR = 34; // metatag to change border color
        const int DWMWCP_DONOTROUND = 1; // switches off rounding
        /// <summary>
        /// Filter ranges for PeekMessage: all keyboard messages, and mouse messages from
        /// WM_MOUSEFIRST through WM_MOUSEWHEEL.
        /// </summary>
        private const uint WM_KEYFIRST = 0x0100;
        private const uint WM_KEYLAST = 0x0109;
        private const uint WM_MOUSEFIRST = 0x0200;
        private const uint WM_MOUSELAST = 0x020A;
        private const uint PM_REMOVE = 1;
        /// <summary>
        /// Maps each derived form type to weak references to its open instances, so the table does
        /// not keep closed forms alive; CheckIsDuplicate and ReleaseInstanceLock lock the
        /// dictionary itself.
        /// </summary>
        private static readonly Dictionary<Type, List<WeakReference>> _openStates = new Dictionary<Type, List<WeakReference>>();

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int dwAttribute, ref int pvAttribute, int cbAttribute);

        [DllImport("user32.dll")]
        private static extern bool PeekMessage(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);

        private readonly bool _Is1C;
        /// <summary>
        /// Set in OnLoad. When true, Show and ShowDialog dispose the form, and close and disposal
        /// leave the instance table untouched.
        /// </summary>
        private bool _isDuplicateBlocked;
        private System.ComponentModel.IContainer components;

        public FormZBase()
        {
            // Discards this thread's queued input before the window exists, so earlier keystrokes
            // and clicks cannot reach it.
            ClearPendingMessages();
            InitializeComponent();
            KeyPreview = true;
            TopLevel = true;
            try
            {
                // If reading the interop mode throws, the form behaves as if it were not in M1C
                // mode.
                _Is1C = Globals.InteropMode == PrgInteropMode.M1C;
            }
            catch
            {
                _Is1C = false;
            }
            Padding = new Padding(2); // this is needed to bring a focus rectangle of outlook 2013 skin in form controls into view
            MinimizeBox = _Is1C;
            Font = new Font("Verdana", 8.5F);
            // Disposal without a normal close still unregisters the form; a second call after
            // OnFormClosed finds nothing left to remove.
            Disposed += (_, __) => { if (!_isDuplicateBlocked) ReleaseInstanceLock(); };
        }
        public sealed override Font Font { get => base.Font; set => base.Font = value; }
        public sealed override Color BackColor { get => base.BackColor; set => base.BackColor = value; }
        public sealed override string Text { get => base.Text; set => base.Text = value; }

        /// <summary>
        /// Derived forms return true to opt out of duplicate blocking.
        /// </summary>
        protected virtual bool AllowMultipleInstances => false;

        protected bool IsDuplicateBlocked => _isDuplicateBlocked;

        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                if (!_Is1C)
                {
                    if (FormBorderStyle != FormBorderStyle.Sizable && FormBorderStyle != FormBorderStyle.SizableToolWindow && FormBorderStyle != FormBorderStyle.None)
                        cp.Style |= 0x00_04_00_00; // turns WS_CAPTION on for forms with non resizeble borders
                    cp.Style &= ~0x00_08_00_00; // turns WS_BORDER off for all forms
                }
                return cp;
            }
        }
        protected override void CreateHandle()
        {
            base.CreateHandle();
            if (_Is1C) return;
            WinApi.SetWindowTheme(Handle, "", ""); // remove Vista themes
        }
        /// <summary>
        /// Help lookup order: first, when there is a current subsystem, the HelpInfo.xml entry
        /// matching both class name and subsystem; then help\&lt;ClassName&gt;.CHM beside the
        /// executable; last, the first HelpInfo.xml entry for the class name alone. With
        /// Globals.InZvit the class name is also shown in a message box first.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.KeyCode != Keys.F1) return;
            var className = GetType().Name;
            if (Globals.InZvit)
                MsgBox.Show(className);
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help\\" + className + ".CHM");
            string htmlHelpName = "";
            List<HelpInfo> lstHelpsItems = ObjHelper.GetRefBook.GetHelpInfo("HelpInfo.xml");
            SubSystems curSubSys = Globals.MainWindow?.CurrentSubSystem() ?? SubSystems.None;
            if (curSubSys != SubSystems.None)
            {
                htmlHelpName = ((IEnumerable<HelpInfo>)lstHelpsItems).FirstOrDefault((Func<HelpInfo, bool>)(item => item.UserControlName == className && item.SubSystem == curSubSys))?.CHMFileName;
                if (!string.IsNullOrEmpty(htmlHelpName)) { Help.ShowHelp((Control)this, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help\\" + htmlHelpName)); return; }
            }
            if (File.Exists(file)) Help.ShowHelp(this, file);
            else
            {
                htmlHelpName = ((IEnumerable<HelpInfo>)lstHelpsItems).FirstOrDefault((Func<HelpInfo, bool>)(item => item.UserControlName == className))?.CHMFileName;
                if (!string.IsNullOrEmpty(htmlHelpName)) Help.ShowHelp((Control)this, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help\\" + htmlHelpName));
            }
        }
        /// <summary>
        /// The check runs before base.OnLoad, so a blocked duplicate never raises Load for derived
        /// handlers.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            _isDuplicateBlocked = CheckIsDuplicate();
            if (_isDuplicateBlocked)
            {
                ClearPendingMessages();
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            base.OnLoad(e);
        }
        /// <summary>
        /// Skipped for a blocked duplicate, so it gets no icon and plays no sound.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            if (_isDuplicateBlocked)
                return;
            ClearPendingMessages();
            base.OnShown(e);
            SetFormIcon();
            StaticSounds.PlayAsync(SoundName.Notification);
        }
        /// <summary>
        /// Unregistration sits in finally so it still happens if a FormClosed handler throws.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            try
            {
                base.OnFormClosed(e);
            }
            finally
            {
                if (!DesignMode && !_isDuplicateBlocked)
                {
                    ReleaseInstanceLock();
                    ClearPendingMessages();
                }
            }
        }

        /// <summary>
        /// Each loop repeats until PeekMessage finds nothing in its range; a zero window handle
        /// covers every window of the calling thread.
        /// </summary>
        public static void ClearPendingMessages()
        {
            // Disable key buffer and block mouse clicks while window is being shown
            while (PeekMessage(out _, IntPtr.Zero, WM_KEYFIRST, WM_KEYLAST, PM_REMOVE)) ;
            while (PeekMessage(out _, IntPtr.Zero, WM_MOUSEFIRST, WM_MOUSELAST, PM_REMOVE)) ;
        }

        /// <summary>
        /// Declared with new, so it applies only when called through a FormZBase-typed reference.
        /// When the main window is a Form on the current thread, it shows a wait screen, uses the
        /// main window as owner and drains input before and after. The finally block hides the wait
        /// screen and drains again even if the dialog throws.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            if (_isDuplicateBlocked)
            {
                ClearPendingMessages();
                Dispose();
                return DialogResult.Cancel;
            }
            if (Globals.MainWindow?.Win32Window != null && Globals.MainWindow is Form mainForm && !mainForm.InvokeRequired)
            {
                object waitScreen = null;
                try
                {
                    ClearPendingMessages();
                    Application.DoEvents();
                    ClearPendingMessages();
                    waitScreen = Globals.MainWindow.ShowWaitScreen();
                    ClearPendingMessages();
                    return ShowDialog(Globals.MainWindow.Win32Window);
                }
                finally
                {
                    if (waitScreen != null)
                        Globals.MainWindow.HideWait(waitScreen);
                    ClearPendingMessages();
                    Application.DoEvents();
                    ClearPendingMessages();
                }
            }
            return base.ShowDialog();
        }
        /// <summary>
        /// A blocked duplicate is disposed and reports Cancel; otherwise input queued before and
        /// during the modal loop is drained.
        /// </summary>
        public new DialogResult ShowDialog(IWin32Window owner)
        {
            if (_isDuplicateBlocked)
            {
                ClearPendingMessages();
                Dispose();
                return DialogResult.Cancel;
            }
            ClearPendingMessages();
            var result = base.ShowDialog(owner);
            ClearPendingMessages();
            return result;
        }
        /// <summary>
        /// Mirrors ShowDialog: a blocked duplicate is disposed instead of shown.
        /// </summary>
        public new void Show()
        {
            if (_isDuplicateBlocked)
            {
                ClearPendingMessages();
                Dispose();
                return;
            }
            base.Show();
        }
        public new void Show(IWin32Window owner)
        {
            if (_isDuplicateBlocked)
            {
                ClearPendingMessages();
                Dispose();
                return;
            }
            base.Show(owner);
        }
        /// <summary>
        /// Centres on the working area of the form's screen but clamps to its top-left corner. For
        /// a 0,0,1920x1040 area, a 600x400 form lands at (660, 320), while a 2000-wide form gets X
        /// = max(0, -40) = 0.
        /// </summary>
        public void ReallyCenterToScreen()
        {
            var owner = Screen.FromControl(this).WorkingArea;
            Location = new Point(Math.Max(owner.X, owner.X + (owner.Width - Width) / 2), Math.Max(owner.Y, owner.Y + (owner.Height - Height) / 2));
        }
        /// <summary>
        /// Places the panel's visible UltraButtons in one row in control order, with gaps of step
        /// scaled from 96 DPI. The row is right-aligned with a 10-pixel margin or centred, and
        /// buttons are optionally centred vertically on the first button's height. At 144 DPI, step
        /// 10 becomes 15. Three 80-pixel buttons, centred in a 400-wide panel with step 15, start
        /// at (400-240-30)/2 = 65.
        /// </summary>
        public void ChangeButtonLocation(Panel panel, int step, bool dockToRight, bool centrH = true)
        {
            List<UltraButton> lstBtn = panel.Controls.OfType<UltraButton>().Where(bt => bt.Visible).ToList();
            if (lstBtn.Count == 0) return;
            int allSize = lstBtn.Sum(bt => bt.Width);
            int allHeight = lstBtn.First().Height;
            using (var graphics = this.CreateGraphics())
            {
                step = (int)((double)step * (double)graphics.DpiX / 96.0);
            }
            var rightMargin = 10;
            int xLoc = dockToRight ? panel.ClientSize.Width - (allSize + step * (lstBtn.Count - 1) + rightMargin) : (panel.ClientSize.Width - allSize - step * (lstBtn.Count - 1)) / 2;
            int yLoc = (panel.ClientSize.Height - allHeight) / 2;
            foreach (var btItem in lstBtn)
            {
                btItem.Left = xLoc;
                xLoc += btItem.Width + step;
                if (centrH)
                    btItem.Top = yLoc;
            }
        }
        /// <summary>
        /// The icon depends on M1C mode.
        /// </summary>
        public void SetFormIcon() => IconOptions.Icon = _Is1C ? ImageHelper.GetIcon("Icons", "Icon_Fredo") : ImageHelper.GetIcon("Icons", "Icon_Medoc");

        /// <summary>
        /// A form counts as a duplicate when an earlier live instance of its type has the same
        /// Owner and the same Parent, and Parent is not null. Dead or disposed entries are pruned
        /// during the scan, and the form adds itself at most once. Design time,
        /// AllowMultipleInstances and the bare FormZBase type are never blocked.
        /// </summary>
        private bool CheckIsDuplicate()
        {
            if (DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime || AllowMultipleInstances || GetType() == typeof(FormZBase))
                return false;
            var formType = GetType();
            lock (_openStates)
            {
                if (!_openStates.TryGetValue(formType, out var instances))
                {
                    instances = new List<WeakReference>();
                    _openStates[formType] = instances;
                }
                var hasSelf = false;
                // Walks backwards so RemoveAt does not shift entries still to be visited.
                for (var i = instances.Count - 1; i >= 0; i--)
                {
                    if (!(instances[i].Target is FormZBase existing) || existing.IsDisposed)
                    {
                        instances.RemoveAt(i);
                        continue;
                    }
                    if (existing == this)
                    {
                        hasSelf = true;
                        continue;
                    }
                    if (existing.Owner == Owner && existing.Parent == Parent && Parent != null)
                    {
                        ClearPendingMessages();
                        return true;
                    }
                }
                if (!hasSelf)
                    instances.Add(new WeakReference(this));
                return false;
            }
        }
        /// <summary>
        /// Removes this form's entry along with dead or disposed ones, and drops the type's list
        /// once it is empty.
        /// </summary>
        private void ReleaseInstanceLock()
        {
            var formType = GetType();
            lock (_openStates)
            {
                if (!_openStates.TryGetValue(formType, out var instances))
                    return;
                for (var i = instances.Count - 1; i >= 0; i--)
                {
                    if (!(instances[i].Target is FormZBase existing) || existing.IsDisposed || existing == this)
                        instances.RemoveAt(i);
                }
                if (instances.Count == 0)
                    _openStates.Remove(formType);
            }
        }
        /// <summary>
        /// Requests square corners and a border colour value of 0 from DWM. Return codes are
        /// ignored, and nothing happens before the handle exists.
        /// </summary>
        protected virtual void HideWinBorder()
        {
            if (!IsHandleCreated) return;
            try
            {
                int DWMWCP = 1;
                DwmSetWindowAttribute(Handle, DWMWA_WINDOW_CORNER_PREFERENCE, ref DWMWCP, 4);
                int BorderColorDec = 0;
                DwmSetWindowAttribute(Handle, DWMWA_BORDER_COLOR, ref BorderColorDec, 4);
            }
            catch (DllNotFoundException ) { } // only works for some versions of windows 10
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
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
            this.SuspendLayout();
            // 
            // FormZBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(298, 266);
            this.MinimizeBox = false;
            this.Name = "FormZBase";
            this.ResumeLayout(false);

        }

        #endregion

    }
    /// <summary>
    /// Sequential layout matching the Win32 MSG structure so PeekMessage can fill it; the point is
    /// split into pt_x and pt_y.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct MSG
    {
        public IntPtr hwnd;
        public uint message;
        public IntPtr wParam;
        public IntPtr lParam;
        public uint time;
        public int pt_x;
        public int pt_y;
    }
}
