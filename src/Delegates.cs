/*
 * Declares shared delegate signatures, enums and one struct used by the client-side interfaces;
 * nothing here has behavior of its own.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using System;

namespace ZvitClientInterface
{
    public delegate void DoSearchDelegate(int? i);
    public delegate void DoSearchDelegate2(UltraGridRow fromRow, UltraGridCell fromCell);
    public delegate void SearchNextDelegate();
    public delegate void DoSearchDelegate3();
    public delegate void InternalScrollingHandler(int scrollPos, int scrollHeight, bool horizontal, float sidesRelation);
    public delegate void RefreshPatchEventHandler(object sender);
    /// <summary>
    /// Has the same shape as IMainWindow.ShowFromMainThread, so that method can be bound to this
    /// delegate.
    /// </summary>
    public delegate object MainFormInvokeEventHandler(object sender, MainFormInvokeEventArgs arg);
    //Різні типи виводу повідомлення
    public struct ReportText
    {
        /// <summary>
        /// A default ReportText has Type None, because None is 0, and a null Text.
        /// </summary>
        public ReportTextType Type;
        public string Text;
    }

    public enum ReportTextType
    {
        None = 0,
        /// <summary>
        /// Values rise from Info to Error, so severity can be compared numerically.
        /// </summary>
        Info = 1,
        Warning = 2,
        Error = 3
    }
    //Різні типи надрукованих документів
    [Flags]
    public enum PrintNaklDocType
    {
        None = 0,
        /// <summary>
        /// Marked as flags: Original | Copy is 3, meaning both kinds, and None (0) means neither.
        /// </summary>
        Original = 1,
        Copy = 2
    }

    /// <summary>
    /// на які пакети документів поширюється операція
    /// </summary>
    public enum PacketDocsOper
    { 
        /// <summary>
        /// тільки новий пакет
        /// </summary>
        NewPacket,
        /// <summary>
        /// тільки поточний пакет (перший в списку чи активний)
        /// </summary>
        CurrentPacket
    }
    public enum SoundName
    {
        Notification,
        Alert,
        Confirmation
    }
    public enum WaitWindowKind
    {
        Wait,
        WaitCanceled,
        WaitScreen,
        Progress,
        ProgressCanceled,
        ProgressDouble
    }
    public enum LicTypeClients
    {
        /// <summary>
        /// None is -1, so an uninitialized LicTypeClients field holds Main (0), not None.
        /// </summary>
        None = -1,
        Main = 0,
        Dialer = 1
    }
    public delegate object ExportCellValueConvertHandler(string columnName, object cellValue, out bool replaceValue);

    public interface IGlobalEventListener
    {
        /// <summary>
        /// Receives the same two arguments that IMainWindow.InvokeGlobalEvent takes.
        /// </summary>
        void OnGlobalEvent(GlobalEventType eventType, GlobalEventArgs eventArgs);
    }
    public enum GlobalEventType
    {
        DocSave,
        DocDelete
    }
    public enum DocPacketOperType
    { 
        None,
        Import,
        Create,
        Move,
        Copy,
        RestoreFromTrash
    }
}

namespace ZvitClientInterface.Backup
{
    public enum CreateOnExitEx
    {
        /// <summary>
        /// Passed to IMainWindow.SwitchToMivenoOnline.
        /// </summary>
        DoNotCreate,
        CreateForCurr,
        CreateForAll,
        CreateFull
    }
}
