namespace ZvitClientInterface.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZvitClientInterface.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap bl1 {
            get {
                object obj = ResourceManager.GetObject("bl1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bl2 {
            get {
                object obj = ResourceManager.GetObject("bl2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap br1 {
            get {
                object obj = ResourceManager.GetObject("br1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap br2 {
            get {
                object obj = ResourceManager.GetObject("br2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap clear {
            get {
                object obj = ResourceManager.GetObject("clear", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ConnectionImposible {
            get {
                return ResourceManager.GetString("ConnectionImposible", resourceCulture);
            }
        }
        
        internal static string ConnectionLost {
            get {
                return ResourceManager.GetString("ConnectionLost", resourceCulture);
            }
        }
        
        internal static string CorrSDoc {
            get {
                return ResourceManager.GetString("CorrSDoc", resourceCulture);
            }
        }
        
        internal static string CptDocMarker {
            get {
                return ResourceManager.GetString("CptDocMarker", resourceCulture);
            }
        }
        
        internal static string DelSigner {
            get {
                return ResourceManager.GetString("DelSigner", resourceCulture);
            }
        }
        
        internal static string DelSigners {
            get {
                return ResourceManager.GetString("DelSigners", resourceCulture);
            }
        }
        
        internal static string DirNoExists {
            get {
                return ResourceManager.GetString("DirNoExists", resourceCulture);
            }
        }
        
        internal static string DirNotFoundMessage {
            get {
                return ResourceManager.GetString("DirNotFoundMessage", resourceCulture);
            }
        }
        
        internal static string ErrIsproNotFound {
            get {
                return ResourceManager.GetString("ErrIsproNotFound", resourceCulture);
            }
        }
        
        internal static string ErrIsproSelectedNotFound {
            get {
                return ResourceManager.GetString("ErrIsproSelectedNotFound", resourceCulture);
            }
        }
        
        internal static string ErrNotInstalFramework {
            get {
                return ResourceManager.GetString("ErrNotInstalFramework", resourceCulture);
            }
        }
        
        internal static string ErrorBackupMess1 {
            get {
                return ResourceManager.GetString("ErrorBackupMess1", resourceCulture);
            }
        }
        
        internal static string ErrorBackupMess2 {
            get {
                return ResourceManager.GetString("ErrorBackupMess2", resourceCulture);
            }
        }
        
        internal static string ErrorWhenAttemtToPrint {
            get {
                return ResourceManager.GetString("ErrorWhenAttemtToPrint", resourceCulture);
            }
        }
        
        internal static string ExpErr {
            get {
                return ResourceManager.GetString("ExpErr", resourceCulture);
            }
        }
        
        internal static string ExpError {
            get {
                return ResourceManager.GetString("ExpError", resourceCulture);
            }
        }
        
        internal static string ExpOK {
            get {
                return ResourceManager.GetString("ExpOK", resourceCulture);
            }
        }
        
        internal static string ExpSuccess {
            get {
                return ResourceManager.GetString("ExpSuccess", resourceCulture);
            }
        }
        
        internal static string FreeSpaceWarning {
            get {
                return ResourceManager.GetString("FreeSpaceWarning", resourceCulture);
            }
        }
        
        internal static string KpolLessFive {
            get {
                return ResourceManager.GetString("KpolLessFive", resourceCulture);
            }
        }
        
        internal static string LogEnumMessCrt {
            get {
                return ResourceManager.GetString("LogEnumMessCrt", resourceCulture);
            }
        }
        
        internal static string LogEnumMessRst {
            get {
                return ResourceManager.GetString("LogEnumMessRst", resourceCulture);
            }
        }
        
        internal static string MsgBoxAbort {
            get {
                return ResourceManager.GetString("MsgBoxAbort", resourceCulture);
            }
        }
        
        internal static string MsgBoxCancel {
            get {
                return ResourceManager.GetString("MsgBoxCancel", resourceCulture);
            }
        }
        
        internal static string MsgBoxIgnore {
            get {
                return ResourceManager.GetString("MsgBoxIgnore", resourceCulture);
            }
        }
        
        internal static string MsgBoxNo {
            get {
                return ResourceManager.GetString("MsgBoxNo", resourceCulture);
            }
        }
        
        internal static string MsgBoxOK {
            get {
                return ResourceManager.GetString("MsgBoxOK", resourceCulture);
            }
        }
        
        internal static string MsgBoxRetry {
            get {
                return ResourceManager.GetString("MsgBoxRetry", resourceCulture);
            }
        }
        
        internal static string MsgBoxYes {
            get {
                return ResourceManager.GetString("MsgBoxYes", resourceCulture);
            }
        }
        
        internal static string NeedInt {
            get {
                return ResourceManager.GetString("NeedInt", resourceCulture);
            }
        }
        
        internal static string NetPrinterNotAvailable {
            get {
                return ResourceManager.GetString("NetPrinterNotAvailable", resourceCulture);
            }
        }
        
        internal static string NoDataExp {
            get {
                return ResourceManager.GetString("NoDataExp", resourceCulture);
            }
        }
        
        internal static string NoKpol {
            get {
                return ResourceManager.GetString("NoKpol", resourceCulture);
            }
        }
        
        internal static string PackSignDocInfo {
            get {
                return ResourceManager.GetString("PackSignDocInfo", resourceCulture);
            }
        }
        
        internal static string PackSignDocInfoEnd {
            get {
                return ResourceManager.GetString("PackSignDocInfoEnd", resourceCulture);
            }
        }
        
        internal static string Page1 {
            get {
                return ResourceManager.GetString("Page1", resourceCulture);
            }
        }
        
        internal static string PageNs {
            get {
                return ResourceManager.GetString("PageNs", resourceCulture);
            }
        }
        
        internal static string PathNetSP2x64 {
            get {
                return ResourceManager.GetString("PathNetSP2x64", resourceCulture);
            }
        }
        
        internal static string PathNetSP2x86 {
            get {
                return ResourceManager.GetString("PathNetSP2x86", resourceCulture);
            }
        }
        
        internal static string SelectDir {
            get {
                return ResourceManager.GetString("SelectDir", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap tb_del {
            get {
                object obj = ResourceManager.GetObject("tb_del", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap tl1 {
            get {
                object obj = ResourceManager.GetObject("tl1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap tl2 {
            get {
                object obj = ResourceManager.GetObject("tl2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap tr1 {
            get {
                object obj = ResourceManager.GetObject("tr1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap tr2 {
            get {
                object obj = ResourceManager.GetObject("tr2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string UpdateMess1 {
            get {
                return ResourceManager.GetString("UpdateMess1", resourceCulture);
            }
        }
        
        internal static string UpdateMess2 {
            get {
                return ResourceManager.GetString("UpdateMess2", resourceCulture);
            }
        }
        
        internal static string UserHasNoWriteAccess {
            get {
                return ResourceManager.GetString("UserHasNoWriteAccess", resourceCulture);
            }
        }
        
        internal static string Waiting {
            get {
                return ResourceManager.GetString("Waiting", resourceCulture);
            }
        }
        
        internal static string WaitingExportDBF {
            get {
                return ResourceManager.GetString("WaitingExportDBF", resourceCulture);
            }
        }
        
        internal static string WaitingStopAutoMail {
            get {
                return ResourceManager.GetString("WaitingStopAutoMail", resourceCulture);
            }
        }
        
        internal static string WarnBackupMess {
            get {
                return ResourceManager.GetString("WarnBackupMess", resourceCulture);
            }
        }
        
        internal static string WrongCode {
            get {
                return ResourceManager.GetString("WrongCode", resourceCulture);
            }
        }
        
        internal static string ZBKNotPFUArm {
            get {
                return ResourceManager.GetString("ZBKNotPFUArm", resourceCulture);
            }
        }
        
        internal static string ZvbCopyDestrMess {
            get {
                return ResourceManager.GetString("ZvbCopyDestrMess", resourceCulture);
            }
        }
        
        internal static string ZvbResoreError {
            get {
                return ResourceManager.GetString("ZvbResoreError", resourceCulture);
            }
        }
    }
}
