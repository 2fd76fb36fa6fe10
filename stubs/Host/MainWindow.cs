// Stand-in for the main program's main window (IMainWindow): a plain form with a toolbar manager whose tools are
// found by key, a status line, and the wait and progress shown in the window. Licence getters answer "not licensed".
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using ZvitClientInterface;
using ZvitClientInterface.Backup;
using ZvitClientInterface.Interop1C;
using ZvitInterface;
using ZvitInterface.ExeCryptor;

namespace Host
{
    public class MainWindow : Form, IMainWindow
    {
        public readonly UltraToolbarsManager ToolbarsManager = new UltraToolbarsManager(new System.ComponentModel.Container());
        private readonly Label _status = new Label { Dock = DockStyle.Bottom, Height = 22 };
        private readonly UserControl _waitPanel = new UserControl { Dock = DockStyle.Top, Height = 48, Visible = false };
        private readonly Label _waitText = new Label { Dock = DockStyle.Top, Height = 22 };
        private readonly ProgressBar _progress = new ProgressBar { Dock = DockStyle.Top, Height = 16 };
        private readonly Button _cancel = new Button { Dock = DockStyle.Right, Width = 90, Text = "Скасувати" };
        private readonly List<IGlobalEventListener> _listeners = new List<IGlobalEventListener>();
        private EventHandler _cancelHandler;
        private int _waitCount;

        /// <summary>Number of wait or progress screens shown so far (for a caller that checks them).</summary>
        public int WaitShownCount { get; private set; }
        public string SupportText { get; set; } = "Служба підтримки: тел. 0 800 000 000, support@localhost";
        public string WaitText => _waitText.Text;
        public bool WaitVisible => _waitCount > 0;

        public MainWindow()
        {
            Text = "Головне вікно";
            Size = new Size(1024, 700);
            _waitPanel.Controls.Add(_progress);
            _waitPanel.Controls.Add(_waitText);
            _waitPanel.Controls.Add(_cancel);
            _cancel.Click += (s, e) => _cancelHandler?.Invoke(s, e);
            Controls.Add(_waitPanel);
            Controls.Add(_status);
            ToolbarsManager.Tools.AddRange(new ToolBase[] { new ButtonTool("filter_on"), new ButtonTool("filter_off"), new ButtonTool("update_patch") });
            CreateHandle();
        }

        private void OnUi(Action a)
        {
            if (InvokeRequired) Invoke(a); else a();
        }

        private object Wait(string text, int max, EventHandler cancel)
        {
            OnUi(() =>
            {
                _waitCount++;
                WaitShownCount++;
                _waitText.Text = text;
                _progress.Maximum = Math.Max(max, 1);
                _progress.Value = 0;
                _progress.Visible = max > 0;
                _cancelHandler = cancel;
                _cancel.Visible = cancel != null;
                _waitPanel.Visible = true;
                _waitPanel.Refresh();
            });
            return _waitPanel;
        }

        public void HideWait(object wait) => OnUi(() =>
        {
            if (_waitCount > 0) _waitCount--;
            if (_waitCount == 0) { _waitPanel.Visible = false; _cancelHandler = null; }
        });

        public object ShowWait(string text) => Wait(text, 0, null);
        public object ShowWaitCanceled(string text, EventHandler CancelButtonClick) => Wait(text, 0, CancelButtonClick);
        public object ShowWaitScreen() => Wait("Зачекайте...", 0, null);
        public object ShowProgress(string text, int max) => Wait(text, max, null);
        public object ShowProgress(string text, string PercentFormat, int max) => Wait(text, max, null);
        public object ShowProgressCanceled(string text, int max, EventHandler CancelButtonClick) => Wait(text, max, CancelButtonClick);
        public object ShowProgressCanceled(string text, int max, string percentFormat, EventHandler CancelButtonClick) => Wait(text, max, CancelButtonClick);
        public object ShowProgressCombined(string text, string percentFormat, int max) => Wait(text, max, null);
        public object ShowProgressCombined(string text, string percentFormat, int max, EventHandler cancelButtonClick) => Wait(text, max, cancelButtonClick);
        public object ShowWindowWait(Form form, string text) => Wait(text, 0, null);
        public void HideProgress(object wait) => HideWait(wait);
        public void HideWindowWait(object wait) => HideWait(wait);
        public void UpdateWaitCaption(object wait, string text) => OnUi(() => _waitText.Text = text);
        public void UpdateWaitCaptionVisibility(object wait, bool visible) => OnUi(() => _waitText.Visible = visible);
        public void UpdateProgress(object wait, int max, int current) => OnUi(() =>
        {
            _progress.Maximum = Math.Max(max, 1);
            _progress.Value = Math.Max(0, Math.Min(current, _progress.Maximum));
        });
        public void UpdateProgress(object wait, int max, int current, string text)
        {
            UpdateProgress(wait, max, current);
            UpdateWaitCaption(wait, text);
        }
        public void UpdateProgressSub(object wait, int max, int current) => UpdateProgress(wait, max, current);
        public void LockWait(bool doLock) => IsWaitLocked = doLock;
        public void LockProgress(bool doLock) => IsWaitLocked = doLock;
        public bool IsWaitLocked { get; private set; }
        public void ShowWaitCursor() => OnUi(() => Cursor = Cursors.WaitCursor);
        public void HideWaitCursor() => OnUi(() => Cursor = Cursors.Default);

        public ToolBase GetMenuItemByName(string itemName) => ToolbarsManager.Tools[itemName];
        public PopupMenuTool GetPopupMenuToolByName(string itemName) => GetMenuItemByName(itemName) as PopupMenuTool;
        public ButtonTool GetButtonToolByName(string itemName) => GetMenuItemByName(itemName) as ButtonTool;
        public StateButtonTool GetStateButtonToolByName(string itemName) => GetMenuItemByName(itemName) as StateButtonTool;
        public LabelTool GetLabelToolByName(string itemName) => GetMenuItemByName(itemName) as LabelTool;
        public ComboBoxTool GetComboBoxToolByName(string itemName) => GetMenuItemByName(itemName) as ComboBoxTool;
        public TextBoxTool GetTextBoxToolByName(string itemName) => GetMenuItemByName(itemName) as TextBoxTool;
        public ControlContainerTool GetControlContainerToolByName(string itemName) => GetMenuItemByName(itemName) as ControlContainerTool;
        public PopupControlContainerTool GetPopupControlContainerToolByName(string itemName) => GetMenuItemByName(itemName) as PopupControlContainerTool;
        public void SetMenuItemCaption(string itemName, string caption) => GetMenuItemByName(itemName).SharedProps.Caption = caption;

        /// <summary>Makes the form on the window's thread with its window handle, so a worker can reach it through Invoke.</summary>
        public T CreateForm<T>(params object[] args) where T : Form
        {
            T form = null;
            OnUi(() => (form = (T)Activator.CreateInstance(typeof(T), args)).Handle.ToInt64());
            return form;
        }
        public DialogResult SafeShowDialog(Form form)
        {
            if (InvokeRequired) return (DialogResult)Invoke(new Func<DialogResult>(() => form.ShowDialog(this)));
            return form.ShowDialog(this);
        }
        public void SafeShowNoModal(Form f) => OnUi(() => f.Show(this));
        public void SafeDispose(IDisposable obj) => OnUi(() => obj?.Dispose());
        public object ShowFromMainThread(object sender, MainFormInvokeEventArgs args)
        {
            Func<object> call = () => args._InvokeForm.GetMethod(args._InvokeMethodName).Invoke(null, args._FormInvokeArgs);
            return InvokeRequired ? Invoke(call) : call();
        }
        public IWin32Window Win32Window => this;
        public string SuppText => SupportText;
        public string SuppPhone => "0 800 000 000";

        /// <summary>What the library asked of the window that a caller may check.</summary>
        public readonly List<string> Calls = new List<string>();
        public void RaiseLoadPatches() => Calls.Add(nameof(RaiseLoadPatches));
        public void InitUpdatePatchForm(FormNewPatchesList _FrmPatches) => Calls.Add(nameof(InitUpdatePatchForm));
        public void RefreshView(bool onlyCurrent) => Calls.Add(nameof(RefreshView));
        public void ResetMailMsgCtrl(bool reloadData, bool reloadOnlyExist = false, bool checkOnlyExistsNews = false) => Calls.Add(nameof(ResetMailMsgCtrl));
        public void SetStatusText(string text) => OnUi(() => _status.Text = text);

        // Licence: the stand-in is never licensed.
        public bool LicValid => false;
        public bool LicDateValid => false;
        public bool LicIsNet => false;
        public int LicCmpl => 0;
        public LicInfo LicenseInfo => null;
        public bool HWKeyPresent => false;

        public void AddGlobalEventListener(IGlobalEventListener listener) => _listeners.Add(listener);
        public void RemoveGlobalEventListener(IGlobalEventListener listener) => _listeners.Remove(listener);

        // The rest of the main program's window is not part of this library's jobs: plain answers.
        public UserControl[] TabUserControls => new UserControl[0];
        public void LinkControl(UserControl ctrl) { }
        public void LinkControl(UserControl ctrl, SubSystems subsys) { }
        public void LinkControlBeforeThis(UserControl ctrl) { }
        public void ActivateControl(UserControl ctrl) { }
        public bool CloseControl(UserControl ctrl) => true;
        public void MergeMenu(UserControl ctrl) { }
        public void MergeToolbar(UserControl ctrl) { }
        public Type RetrieveType(string libName, string typeName) => Type.GetType(typeName + ", " + libName);
        public void BeginMainUpdate() { }
        public void EndMainUpdate() { }
        public void RefreshMain() { }
        public void AddSubPanelWithText(string message) { }
        public void SetModernText(string txt) { }
        public void SetPerName(string txt) { }
        public void ShowStatusProgress(string text) { }
        public void HideStatusProgress() { }
        public void UpdateStatusProgress(int max, int value) { }
        public void UpdateStatusProgress(string text, int max, int value) { }
        public bool IsAllTabsClosing => false;
        public bool SafeDisableMenu(UserControl uc, string caption) => true;
        public void EnableSafeDisabledMenu(UserControl uc) { }
        public Type CurrentTabControlType() => null;
        public bool RefreshViewSpecial(RefreshEventKind eventKind) => false;
        public void LockRefreshView() { }
        public void UnlockRefreshView() { }
        public int MainWindowWidth => Width;
        public void CheckUnread() { }
        public void CheckNewPatchesOffline() { }
        public void ReloadCurrentCaption() { }
        public void ReloadCurrentCaptionTab() { }
        public void UpdateLicAndView(bool runBlankWizard) { }
        public bool ExitMain(bool showExitDialog) { Close(); return true; }
        public bool ChangeCurOrg() => false;
        public bool ChangeCurUser() => false;
        public void RefreshCertLicInfo() { }
        public string GetCurTabCaption() => "";
        public bool IfThisDocIsCurrentlyOpenByCharCode(string incomingCharcode) => false;
        public bool CheckIsDocOpen(long cardCode) => false;
        public void ShowGlobalToolTip(string caption, string text) { }
        public object OpenDocView(ZDocumentImplData doc, SubSystems subSystem) => null;
        public byte[] GetScreenImage() => new byte[0];
        public void InvokeGlobalEvent(GlobalEventType eventType, GlobalEventArgs eventArgs) { }
        public bool IsSubSysPresent(SubSystems subSys) => true;
        public void SetCurrentHelpInfo(string typeName) { }
        public bool SwitchToMivenoOnline(CreateOnExitEx createOnExitEx) => false;
        /// <summary>The current tab (a caller sets it); running a subsystem's menu item makes it the current subsystem.</summary>
        public UserControl CurrentTab { get; set; }
        private SubSystems _curSubSystem;
        public UserControl GetCurTab() => CurrentTab;
        public bool CloseAllExceptMainMenu() => true;
        public void CloseAllExceptMainMenuAndCurrent() { }
        public IInterop1C Interop1C => null;
        public IInterface1C Interface1C => null;
        public void Add1CError(string Text, int Type) { }
        public void SetZoomCtrl(UltraTrackBar tb) { }
        public void SetPercentTxt(int Percent) { }
        public bool tbZoomVisible { set { } }
        public void GotoMenuItem(SubSystems subSystem, object param) { }
        public void RunMenuItem(SubSystems subSystem) => _curSubSystem = subSystem;
        public void SetToolTipText(UserControl ctrl, string toolTipText) { }
        public SubSystems CurrentSubSystem() => _curSubSystem;
        public UltraTab[] Tabs => new UltraTab[0];
        public void BringMainFormToFront() => OnUi(() => BringToFront());
        public bool IsEDRSign() => false;
        public void SetToolsPropsByManager(UltraToolbarsManager manager) { }
        private readonly Dictionary<SubSystems, Color> _colors = new Dictionary<SubSystems, Color>();
        private readonly Dictionary<SubSystems, Color> _subColors = new Dictionary<SubSystems, Color>();
        public void SetSubSysColor(SubSystems ss, Color color) => _colors[ss] = color;
        public Color GetSubSysColor(SubSystems ss) => _colors.TryGetValue(ss, out var c) ? c : SystemColors.Control;
        public void SetSubSysSubColor(SubSystems ss, Color color) => _subColors[ss] = color;
        public Color GetSubSysSubColor(SubSystems ss) => _subColors.TryGetValue(ss, out var c) ? c : SystemColors.Control;
        public void ApplySubSysSubColor(SubSystems ss, Control root) { }
        public void ApplySubSysSubColor(Color color, Control root) { }
        public void ApplySubSysSubColor(Control root) { }
        public void SetUserToolbarColor() { }
        public int GetLeftPartWidth() => 0;
        public void ReloadBanner(SubSystems subsys) { }
        public void EnablePDFExportTimer() { }
        public void ShowExportStatusPanel(string text) { }
        public void HideExportStatusPanel() { }
        public void ShowPDFExportStatusMessage(PdfExportErrorKind errorKind) { }
        public void UnbindtbMgrBars() { }
        public void SetupAutoprocTimer() { }
        public void SafeUpdateDisabledTabWaitText(string text) { }
        public void ShowFormInfoSendOrg() { }
        public void AddCustomControlToModernBar(Control c) { }
        public void DeleteCustomControlFromModernBar() { }
        public void ReloadNews() { }
        public void HideDefProcQuery() { }
        public List<long> GetOpenedDocCodes() => new List<long>();
        public bool InProcDropDown => false;
        public void RevertAutoprocTimer() { }
        public void UpdateActiveTab(string text, Color fontColor, bool bold) { }
        public void ShowCertContBanner() { }
    }
}
