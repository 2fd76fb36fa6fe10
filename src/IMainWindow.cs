/*
 * Contract for the main window as seen by hosted controls: tabs of user controls with merged menus
 * and toolbars, status text, wait and progress indicators, refresh locking, licence queries,
 * global document events, 1C integration objects and subsystem colours. Many members come in pairs
 * that bracket work (Begin/EndMainUpdate, Lock/UnlockRefreshView, Show/Hide wait). The wait and
 * progress methods return an opaque object handle, which the caller passes back to the matching
 * update and hide methods.
 */
using System;
using System.Windows.Forms;
using ZvitShared.Helpers;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using ZvitClientInterface.Printing;
using ZvitInterface;
using System.Collections.Generic;
using ZvitClientInterface.Backup;
using DMF.DocEngine.OnScreen;
using ZvitInterface.ExeCryptor;
using Infragistics.Win.UltraWinEditors;


namespace ZvitClientInterface
{
	/// <summary>
	/// Summary description for IMainWindow.
	/// </summary>
	public interface IMainWindow : IZoom
	{
		/// <summary>
		/// Each hosted tab exposes a UserControl; Tabs gives the UltraTab objects of the same
		/// window.
		/// </summary>
		UserControl[] TabUserControls { get; }
        
        void LinkControl(UserControl ctrl);
        /// <summary>
        /// This overload also passes a SubSystems value with the control.
        /// </summary>
        void LinkControl(UserControl ctrl, SubSystems subsys);
        void LinkControlBeforeThis(UserControl ctrl);
        void ActivateControl(UserControl ctrl);
        /// <summary>
        /// Unlike ActivateControl, this method reports its outcome as a bool.
        /// </summary>
        bool CloseControl(UserControl ctrl);
        void MergeMenu(UserControl ctrl);
        void MergeToolbar(UserControl ctrl);
        Type RetrieveType(string libName, string typeName);
		/// <summary>
		/// Declared as a bracketing pair with EndMainUpdate.
		/// </summary>
		void BeginMainUpdate();
		void EndMainUpdate();
		void RefreshMain();

		ToolBase GetMenuItemByName(string itemName);
		PopupMenuTool GetPopupMenuToolByName(string itemName);
		ButtonTool GetButtonToolByName(string itemName);
		StateButtonTool GetStateButtonToolByName(string itemName);
		LabelTool GetLabelToolByName(string itemName);
        ComboBoxTool GetComboBoxToolByName(string itemName);
        TextBoxTool GetTextBoxToolByName(string itemName);
        ControlContainerTool GetControlContainerToolByName(string itemName);
        PopupControlContainerTool GetPopupControlContainerToolByName(string itemName);
		void SetMenuItemCaption(string itemName, string caption);

		void SetStatusText(string text);
		void AddSubPanelWithText(string message);
		void SetModernText(string txt);
		void SetPerName(string txt);
		void ShowStatusProgress(string text);
		void HideStatusProgress();
		void UpdateStatusProgress(int max, int value);
		void UpdateStatusProgress(string text, int max, int value);
    
        bool IsAllTabsClosing { get; }
        //Disable/Enable menu
      
        bool SafeDisableMenu(UserControl uc, string caption);
        /// <summary>
        /// Takes the same UserControl that was passed to SafeDisableMenu, together with its
        /// caption, so the disabling can be undone.
        /// </summary>
        void EnableSafeDisabledMenu(UserControl uc);
        Type CurrentTabControlType();

        void RefreshView(bool onlyCurrent);
        bool RefreshViewSpecial(RefreshEventKind eventKind);

        /// <summary>
        /// Declared as a bracketing pair with UnlockRefreshView.
        /// </summary>
        void LockRefreshView();
        void UnlockRefreshView();

        //Wait methods
        object ShowWait(string text);
        /// <summary>
        /// The supplied EventHandler handles the cancel button shown with the wait.
        /// </summary>
        object ShowWaitCanceled(string text, EventHandler CancelButtonClick);
        object ShowWaitScreen();
        void HideWait(object wait);
        void LockWait(bool doLock);
        /// <summary>
        /// Returns a handle for UpdateProgress and HideProgress; max sets the upper bound that
        /// later current values are measured against.
        /// </summary>
        object ShowProgress(string text, int max);
        object ShowProgress(string text, string PercentFormat, int max);
        object ShowProgressCanceled(string text, int max, EventHandler CancelButtonClick);
        object ShowProgressCanceled(string text, int max, string percentFormat, EventHandler CancelButtonClick);
        void HideProgress(object wait);
        void LockProgress(bool doLock);
        void UpdateWaitCaption(object wait, string text);
        void UpdateWaitCaptionVisibility(object wait, bool visible);
        void UpdateProgress(object wait, int max, int current);
        void UpdateProgress(object wait, int max, int current, string text);
        void HideWindowWait(object wait);
        /// <summary>
        /// Variant that takes the owning Form; its handle goes to HideWindowWait.
        /// </summary>
        object ShowWindowWait(Form form, string text);
        void ShowWaitCursor();
        void HideWaitCursor();

        int MainWindowWidth { get; }

        void CheckUnread();
        IWin32Window Win32Window { get; }
        void RaiseLoadPatches();
        void CheckNewPatchesOffline();  // відобрадити інформацію що є нові відхбори пакети
        void ReloadCurrentCaption();
        void ReloadCurrentCaptionTab();
        void UpdateLicAndView(bool runBlankWizard);
        void InitUpdatePatchForm(FormNewPatchesList _FrmPatches);
        /// <summary>
        /// Matches the MainFormInvokeEventHandler signature, so it can be that delegate's target.
        /// </summary>
        object ShowFromMainThread(object sender, MainFormInvokeEventArgs args);
        bool ExitMain(bool showExitDialog);
        bool ChangeCurOrg();
        bool ChangeCurUser();
        void RefreshCertLicInfo();
        bool LicValid { get; }
        bool LicDateValid { get; }
        bool LicIsNet { get; }
        int LicCmpl { get; }
        LicInfo LicenseInfo { get; }
        string GetCurTabCaption();
        bool IfThisDocIsCurrentlyOpenByCharCode(string incomingCharcode);
        bool CheckIsDocOpen(long cardCode);

        void ShowGlobalToolTip(string caption, string text);

        // Показать документ подсистемы, корректирует вкладки
        object OpenDocView(ZDocumentImplData doc, SubSystems subSystem);
        byte[] GetScreenImage();
        /// <summary>
        /// InvokeGlobalEvent's two parameters match IGlobalEventListener.OnGlobalEvent, the method
        /// every listener added here implements.
        /// </summary>
        void AddGlobalEventListener(IGlobalEventListener listener);
        void RemoveGlobalEventListener(IGlobalEventListener listener);
        void InvokeGlobalEvent(GlobalEventType eventType, GlobalEventArgs eventArgs);

        /// <summary>
        /// A generic factory constrained to Form; args is a params array, so arguments can be
        /// listed inline without building an array.
        /// </summary>
        T CreateForm<T>(params object[] args) where T : Form;
        DialogResult SafeShowDialog(Form form);
        void SafeShowNoModal(Form f);
        void SafeDispose(IDisposable obj);
        bool IsSubSysPresent(SubSystems subSys);
        void SetCurrentHelpInfo(string typeName);
        /// <summary>
        /// Takes a CreateOnExitEx choice from the Backup namespace and returns a bool.
        /// </summary>
        bool SwitchToMivenoOnline(CreateOnExitEx createOnExitEx);
        UserControl GetCurTab();
        bool CloseAllExceptMainMenu();
        void CloseAllExceptMainMenuAndCurrent();
        /// <summary>
        /// Both 1C objects are read-only properties; Add1CError takes the message and an int type
        /// code.
        /// </summary>
        Interop1C.IInterop1C Interop1C { get; }
        Interop1C.IInterface1C Interface1C { get; }
        void Add1CError(string Text, int Type);
        void SetZoomCtrl(UltraTrackBar tb);
        void SetPercentTxt(int Percent);
        bool tbZoomVisible { set; }
        void GotoMenuItem(SubSystems subSystem, object param);
        void RunMenuItem(SubSystems subSystem);
        void SetToolTipText(UserControl ctrl, string toolTipText);
        SubSystems CurrentSubSystem();
        UltraTab[] Tabs { get; }
        void BringMainFormToFront();
        bool IsEDRSign();
        string SuppText { get; }
        string SuppPhone { get; }
        void SetToolsPropsByManager(UltraToolbarsManager manager);
        /// <summary>
        /// Colours are kept per SubSystems value in two sets, main and sub, each with a setter and
        /// a getter. The ApplySubSysSubColor overloads take the subsystem, an explicit colour or
        /// neither, plus the root control.
        /// </summary>
        void SetSubSysColor(SubSystems ss, System.Drawing.Color color);
        System.Drawing.Color GetSubSysColor(SubSystems ss);
        void SetSubSysSubColor(SubSystems ss, System.Drawing.Color color);
        System.Drawing.Color GetSubSysSubColor(SubSystems ss);
        void ApplySubSysSubColor(SubSystems ss, Control root);
        void ApplySubSysSubColor(System.Drawing.Color color, Control root);
        void ApplySubSysSubColor(Control root);
        void SetUserToolbarColor();
        int GetLeftPartWidth();

        /// <summary>
        /// Both optional flags default to false, so a call with one argument passes reloadData
        /// only.
        /// </summary>
        void ResetMailMsgCtrl(bool reloadData, bool reloadOnlyExist = false, bool checkOnlyExistsNews = false);

        void ReloadBanner(SubSystems subsys);
        //Для експорту долгостроки
        void EnablePDFExportTimer();
        void ShowExportStatusPanel(string text);
        void HideExportStatusPanel();
        void ShowPDFExportStatusMessage(PdfExportErrorKind errorKind);
        void UnbindtbMgrBars();
        /// <summary>
        /// ініціалізувати таймер для автозапуску
        /// </summary>
        void SetupAutoprocTimer();
        // обновляем заблокированную вкладку
        void SafeUpdateDisabledTabWaitText(string text);

        /// <summary>
        /// Takes a handle the same way UpdateProgress does, with its own max and current values.
        /// </summary>
        void UpdateProgressSub(object wait, int max, int current);
        object ShowProgressCombined(string text, string percentFormat, int max);
        object ShowProgressCombined(string text, string percentFormat, int max, EventHandler cancelButtonClick);
        /// <summary>
        /// Read-only; LockWait and LockProgress are the members that take a lock flag.
        /// </summary>
        bool IsWaitLocked { get; }

        void ShowFormInfoSendOrg();

        bool HWKeyPresent { get; }

        void AddCustomControlToModernBar(Control c);
        /// <summary>
        /// Takes no control argument, so removal is not tied to a control passed to
        /// AddCustomControlToModernBar.
        /// </summary>
        void DeleteCustomControlFromModernBar();

        void ReloadNews();

        void HideDefProcQuery();
        /// <summary>
        /// Returns a list of long codes, while CheckIsDocOpen asks about one long card code.
        /// </summary>
        List<long> GetOpenedDocCodes();
        bool InProcDropDown { get; }
        void RevertAutoprocTimer();

        void UpdateActiveTab(string text, System.Drawing.Color fontColor, bool bold);

        void ShowCertContBanner();
    }
}
