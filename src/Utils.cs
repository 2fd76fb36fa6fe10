/*
 * Static helpers for a WinForms client built on Infragistics controls. They read and restore the
 * selection in trees, list views and grids, set toolbar button states, and keep per-firm filter
 * settings in a string dictionary. They also pull a registration date and number out of a delivery
 * receipt, format an address row, and marshal delegates onto UI threads. RunInThread and
 * RunInThreadWithMsg share the static wait, locker and runCount fields, so overlapping or nested
 * calls show one wait window, and the last call to finish hides it. An instance built with a
 * toolbar manager toggles a pair of filter buttons. InitF4Spr must run before the F3 handler it
 * attaches can find a form to call back into.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinListView;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinEditors;
using ZvitInterface;
using ZvitInterface.Utl;
using System.Reflection;
using System.Globalization;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Threading;
using DMF.Common;
using DMF.Config;
using ZvitShared.Mechanics;
using ZvitShared.Helpers;
using ZvitClientInterface.Client;
using ZvitClientInterface.Properties;
using ZvitShared.Constants;
using ZvitShared.MessageParsing;

namespace ZvitClientInterface
{

    public class Utils
    {
        public static class DPIUtil //это класс со статическими методами пересчета размеров и координат в зависимости от настроек масштабирования
        {
            /// <summary>
            /// Cached horizontal and vertical DPI. Zero means not yet read, so the first RD call
            /// fills both fields from the system.
            /// </summary>
            private static int _DpiX;
            private static int _DpiY;
            /// <summary>
            /// Scales a distance laid out at 96 DPI to the current horizontal DPI. For example, at
            /// 144 DPI RD(10) gives (int)(10*144/96f) = 15, and the result is truncated, not
            /// rounded. Only the X value is used, for vertical distances too.
            /// </summary>
            public static int RD(int distance)
            {
                if (_DpiX == 0) WinApi.GetSystemDPI(out _DpiX, out _DpiY);
                return (int)(distance * _DpiX / 96f);
            }
        }

        /// <summary>
        /// Form stored by InitF4Spr and read by c_KeyDown, which does nothing while this is still
        /// null.
        /// </summary>
        ContainerControl frm;
        /// <summary>
        /// Tool key into _Toolbar.Tools. Defaults to "filter_on" when the constructor gets null.
        /// </summary>
        private string _FilterOn;// выключенная кнопка
        /// <summary>
        /// Tool key into _Toolbar.Tools. Defaults to "filter_off" when the constructor gets null.
        /// </summary>
        private string _FilterOff;// включенная кнопка
        /// <summary>
        /// Left null by the parameterless constructor, so SwitchPanelFilterButtons needs the
        /// three-argument constructor.
        /// </summary>
        private UltraToolbarsManager _Toolbar;

        /// <summary>
        /// Suffix appended after the hex hash in SH_GET_USER_PROXY_CONFIG_INSTANCE.
        /// </summary>
        public const string SH_GETUSERPROXYCONFIG = "FAFCAFB8-8228-43AF-B220-46D2AD9A2911";

        /// <summary>
        /// Length of the one read/write buffer CopyStream allocates per call.
        /// </summary>
        private const int BLK_SIZE = 1048576; //1024 * 1024
        /// <summary>
        /// Exact pattern, with two-digit day and month, used with the invariant culture by
        /// ParseDate and the receipt date parsing.
        /// </summary>
        public const string DateFormat = "dd.MM.yyyy";

        /// <summary>
        /// The first character must be a Latin or Cyrillic letter, from the listed Ukrainian ones
        /// too, and word characters follow. "Сума1" matches and "1Sum" does not.
        /// </summary>
        public const string DBF_FLD_NAME_REGEX = @"^([a-zA-Zа-яА-ЯІіЇїЄєЬь]{1}\w*)$"; //варіанти назв колонок, що вимагають таблиці

        /// <summary>
        /// Base key. The per-firm key appends Globals.CurrentFirm, so firm 12 gives
        /// "filter-enabled12". Readers fall back to the base key, and writers set only the per-firm
        /// key.
        /// </summary>
        private const string SETK_FILTER = "filter-enabled";
        private const string SETK_FILTER_CONF = "filter-config";

        //конструктор
        public Utils()
        { }
        
        //конструктор
        public Utils(UltraToolbarsManager mgr, string flt_on_nm, string flt_off_nm)
        {
            // Null tool names fall back to the defaults. If the off-state button exists it starts
            // hidden, until SwitchPanelFilterButtons sets it.
            _Toolbar = mgr;

            _FilterOn = flt_on_nm ?? "filter_on";
            _FilterOff = flt_off_nm ?? "filter_off";

            if (_Toolbar.Tools[_FilterOff] != null)
                _Toolbar.Tools[_FilterOff].SharedProps.Visible = false;
       
        }

        //заполняет системные поля строки.
        //row должен "повторять" таблицу в системных полях
        public static void FillSysFld(DataRow row)
        {
            // Fetches a one-row template of system fields for the current firm from the IReps
            // service. It copies each of its columns into the row by column name, so template
            // columns missing from the target table are skipped. A failure on one column is logged
            // and the loop moves on to the next.
            DataRow _row = (DMFEnvironment.CurrEnvironment.Provider.GetObject(typeof(IReps)) as IReps).FillSysFields(Globals.CurrentFirm).Rows[0];
            DataColumnCollection cols = row.Table.Columns;
            foreach (DataColumn col in _row.Table.Columns)
                try
                {
                    if (cols.Contains(col.ColumnName))
                        row[col.ColumnName] = _row[col.ColumnName];
                }
                catch (Exception e)
                {
                    Logger.LogException("Utils.FillSysFld", e);
                }
        }

        /// <summary>
        /// Writes each hash byte as two uppercase hex digits, so an N-byte hash gives 2N
        /// characters, then adds the constant suffix. Copies installed in different directories
        /// therefore get different names.
        /// </summary>
        public static string SH_GET_USER_PROXY_CONFIG_INSTANCE //определяет уникальное имя shared memory для текущей директории
        {
            get
            {
                // Hashes the UTF-8 bytes of the directory holding the assembly that defines
                // Globals.
                string assemblyLocation = Path.GetDirectoryName(typeof(Globals).Assembly.Location);
                byte[] asPathBytes = Encoding.UTF8.GetBytes(assemblyLocation);
                byte[] asPathHash = ZvitMD5.ComputeHash(asPathBytes);

                StringBuilder sb = new StringBuilder();
                foreach (byte b in asPathHash) sb.Append(b.ToString("X2"));
                sb.Append(SH_GETUSERPROXYCONFIG);
                string harName = sb.ToString();
                return harName;
            }
        }

        /// <summary>
        /// Returns an empty string for DBNull, or otherwise the value's string form.
        /// </summary>
        public static string GetDBString(DataRow row, string col)
        {
            if (row.IsNull(col)) return string.Empty;
            return row[col].ToString() ?? string.Empty;
        }

        public static Mailer GetMailer()
        {
            // Builds a new Mailer over the current global context on each call. No instance is
            // cached.
            return new Mailer(Globals.Ctx);
        }

        public static bool COM_ReceiveCorrespondence()
        {
            return GetMailer().COM_ReceiveCorrespondence();
        }

        public static Mailer GetMailerForMainOrg(long formCode)
        {
            // The form code is cast to int before the check. For forms that pass IsPDVbyMain, the
            // mailer works on a context for the main organisation derived from Globals.Ctx.
            if (NaklFunction.IsPDVbyMain((int)formCode))
                return new Mailer(CtxDetached.GetMainOrgInstance(Globals.Ctx));
            else
                return new Mailer(Globals.Ctx);
        }

        public static UltraTreeNode GetTreeActiveNode(UltraTree tree)
        {
            // Prefers the active node and falls back to the first selected node. Returns null when
            // the tree has neither.
            if (tree.ActiveNode != null)
                return tree.ActiveNode;
            else if (tree.SelectedNodes.Count > 0)
                return tree.SelectedNodes[0];
            return null;
        }

        public static UltraTreeNode[] GetTreeSelection(UltraTree tree)
        {
            // Unlike GetTreeActiveNode, this prefers the selection and falls back to the active
            // node as a one-element array. It returns null, not an empty array, so callers must
            // check for null.
            if (tree.SelectedNodes.Count > 0)
            {
                UltraTreeNode[] sel = new UltraTreeNode[tree.SelectedNodes.Count];
                for (int i = 0; i < tree.SelectedNodes.Count; i++)
                    sel[i] = tree.SelectedNodes[i];
                return sel;
            }
            else if (tree.ActiveNode != null)
                return new UltraTreeNode[] { tree.ActiveNode };
            return null;
        }

        public static void SetTreeSelection(UltraTree tree, UltraTreeNode[] nodes)
        {
            if (nodes != null && nodes.Length > 0)
            {
                // AddRange adds to the existing selection rather than replacing it. The first node
                // in the array becomes active. A null or empty array clears the selection.
                tree.SelectedNodes.AddRange(nodes);
                tree.ActiveNode = nodes[0];
            }
            else
                tree.SelectedNodes.Clear();
        }

        public static void SetTreeSelection(UltraTree tree, UltraTreeNode node)
        {
            if (node != null)
            {
                // For a single node the active node is set before it is selected. The array
                // overload sets them in the opposite order. A null node clears the selection.
                tree.ActiveNode = node;
                tree.SelectedNodes.AddRange(new UltraTreeNode[] { node });
            }
            else
                tree.SelectedNodes.Clear();
        }

        public static UltraListViewItem[] GetListSelection(UltraListView list)
        {
            // Same fallback order as GetTreeSelection: all selected items, else the active item
            // alone, else null.
            if (list.SelectedItems.Count > 0)
            {
                UltraListViewItem[] items = new UltraListViewItem[list.SelectedItems.Count];
                for (int i = 0; i < list.SelectedItems.Count; i++)
                    items[i] = list.SelectedItems[i];
                return items;
            }
            else if (list.ActiveItem != null)
                return new UltraListViewItem[] { list.ActiveItem };
            return null;
        }

        public static UltraListViewItem GetListActiveItem(UltraListView list)
        {
            // Same preference as GetTreeActiveNode: the active item first, then the first selected
            // item.
            if (list.ActiveItem != null)
                return list.ActiveItem;
            else if (list.SelectedItems.Count > 0)
                return list.SelectedItems[0];
            return null;
        }
       
        public static void SetListSelection(UltraListView list, UltraListViewItem[] items)
        {
            if (items != null && items.Length > 0)
            {
                list.SelectedItems.AddRange(items);
                // Activates the first item after adding the whole array to the current selection.
                // A null or empty array clears the selection.
                items[0].Activate();
            }
            else
                list.SelectedItems.Clear();
        }

        public static void SetListSelection(UltraListView list, UltraListViewItem item)
        {
            if (item != null)
            {
                // Adds to the current selection, then makes the item active. A null item clears
                // the selection.
                list.SelectedItems.Add(item);
                item.Activate();
            }
            else
                list.SelectedItems.Clear();
        }

        public static IEnumerable<DataRow> GetGridSelectedRows(UltraGrid grid)
        {
            // Used only as a set of distinct DataRows. The bool values are placeholders, and the
            // keys are the result.
            Dictionary<DataRow, bool> dict = new Dictionary<DataRow, bool>();
            // Tier one is whole selected rows. Non-data rows and rows hidden by a filter are
            // skipped at every tier.
            foreach (UltraGridRow row in grid.Selected.Rows)
                if (row.IsDataRow && !row.IsFilteredOut)
                    dict.Add((row.ListObject as DataRowView).Row, false);

            // Tier two runs only when no row qualified. It takes the rows of the selected cells,
            // deduplicated, so three selected cells in one row give one DataRow.
            if (dict.Count == 0)
                foreach (UltraGridCell cell in grid.Selected.Cells)
                    if (cell.Row.IsDataRow && !cell.Row.IsFilteredOut)
                    {
                        DataRow row = (cell.Row.ListObject as DataRowView).Row;
                        if (!dict.ContainsKey(row))
                            dict.Add(row, false);
                    }

            // Last resort is the active row or, failing that, the row of the active cell. The
            // result is empty when none of these apply.
            if (dict.Count == 0)
            {
                if (grid.ActiveRow != null && grid.ActiveRow.IsDataRow && !grid.ActiveRow.IsFilteredOut)
                    dict.Add((grid.ActiveRow.ListObject as DataRowView).Row, false);
                else if (grid.ActiveCell != null && grid.ActiveCell.Row.IsDataRow && !grid.ActiveCell.Row.IsFilteredOut)
                    dict.Add((grid.ActiveCell.Row.ListObject as DataRowView).Row, false);
            }

            return dict.Keys;
        }

        /// <summary>
        /// Collects the DataRow behind every data row in grid.Rows.All that is not filtered out.
        /// Unlike GetGridSelectedRows, it ignores the selection.
        /// </summary>
        public static IEnumerable<DataRow> GetAllGridRows(UltraGrid grid)
        {
            List<DataRow> rows = new List<DataRow>();

            foreach (UltraGridRow row in grid.Rows.All)
                if (row.IsDataRow && !row.IsFilteredOut)
                    rows.Add((row.ListObject as DataRowView).Row);

            return rows;
        }

        //Включает соответствующие кнопки фильтра
        public void SwitchPanelFilterButtons(bool filterOn, bool filterOff)
        {
            ToolBase btnX;

            ToolBase bai1 = _Toolbar.Tools[_FilterOn];
            ToolBase baiX = _Toolbar.Tools[_FilterOff];
            // Whichever button exists is used only to reach the toolbars manager for batching. The
            // method returns early when neither key is found.
            btnX = bai1 != null ? bai1 : baiX;
            if (btnX == null) return;

            // BeginUpdate and EndUpdate are paired through finally, so the manager leaves update
            // mode even if a property setter throws.
            try
            {
                btnX.ToolbarsManager.BeginUpdate();

                if (bai1 != null)
                {
                    // Both flags false leaves the on-button visible but disabled. Otherwise it is
                    // shown and enabled exactly when filterOn is true. For example, (false, true)
                    // hides the on-button and shows an enabled off-button.
                    if (!filterOn && !filterOff)
                    {
                        bai1.SharedProps.Visible = true;
                        bai1.SharedProps.Enabled = false;
                    }
                    else
                        bai1.SharedProps.Enabled = bai1.SharedProps.Visible = filterOn;
                }

                // The off-button's visibility and enabled state both follow filterOff.
                if (baiX != null)
                    baiX.SharedProps.Enabled = baiX.SharedProps.Visible = filterOff;
            }
            finally
            {
                btnX.ToolbarsManager.EndUpdate();
            }
        }

        public void InitF4Spr(ContainerControl frm)
        {
            this.frm = frm;

            // Finds each non-public instance method whose name contains "_EditorButtonClick". The
            // suffix is stripped to get a control name, so "txtOrg_EditorButtonClick" maps to a
            // control named "txtOrg". The search covers nested controls, and only the first match
            // gets the KeyDown handler. Each call adds another handler to the matched controls.
            MethodInfo[] methods = frm.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (MethodInfo methodInfo in methods)
            {
                if (methodInfo.Name.Contains("_EditorButtonClick"))
                {
                    Control[] cn = frm.Controls.Find(methodInfo.Name.Replace("_EditorButtonClick", string.Empty), true);
                    if (cn.Length > 0)
                        cn[0].KeyDown += new KeyEventHandler(c_KeyDown);
                }
            }
        }

        void c_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F3 && frm != null)
            {
                // Looks up the handler as the sender's name plus "_EditorButtonClick". It calls it
                // through reflection with a new EditorButton keyed "show", so the form reacts as
                // if that editor button had been clicked.
                MethodInfo m = frm.GetType().GetMethod((sender as Control).Name + "_EditorButtonClick", BindingFlags.Instance | BindingFlags.NonPublic);
                EditorButton eb = new EditorButton();
                eb.Key = "show";
                EditorButtonEventArgs ee = new EditorButtonEventArgs(eb, null);
                m.Invoke(frm, new object[] { sender, ee });
            }
        }

		#region FillSendDPADate
		public static void FillSendDPADate(byte[] Body, long CardCode, Dictionary<string, string> HdrValues = null)
        {
            DateTime regTime;
            string regNum;
            // Overload for callers that do not need the parsed values; it discards both outputs.
            FillSendDPADate(Body, CardCode, out regTime, out regNum, HdrValues);
        }

        /// <summary>
        /// Reads the receipt text, gets the registration date and number from it or from the header
        /// values, returns them, and stores them on the document through FillSEND_DPA_InfoInNakl.
        /// Any exception is swallowed, which leaves the outputs at their initial values and the
        /// document unchanged. A null body does nothing.
        /// </summary>
        public static void FillSendDPADate(byte[] Body, long CardCode, out DateTime regTime, out string regNum, Dictionary<string, string> HdrValues = null)
        {
            DateTime regTimeDpa = new DateTime();
            string regNumDpa = String.Empty;
            // Initial outputs for a null body or an exception. Once parsing has run they become
            // default(DateTime), which equals MinValue, and an empty string, rather than null.
            regTime = DateTime.MinValue;
            regNum = null;
            const string fndStrYrl = "Документ доставлений до Державної податкової служби України";
            const string fndStrFiz = "Документ доставлений до Державної податкової адміністрації України";
            const string regDateRegexStr = @"(?<date_reg>\d{2}\.\d{2}\.\d{4}) в \d{2}:\d{2}:\d{2}";
            string fndStr = string.Empty;
            const string regNumFndStr = @"Документу призначено реєстраційний номер:";
            if (Body != null)
            {
                try
                {
                    string s = DocOpParser.ParseOpBlock(Body);
                    if (!string.IsNullOrEmpty(s))
                    {
                        // The first phrase is tried, then the second. fndStr is kept in step with
                        // startIndex so the substring offset skips the phrase actually found.
                        int startIndex = s.IndexOf(fndStrYrl);
                        fndStr = fndStrYrl;
                        if (startIndex == -1)
                        {
                            startIndex = s.IndexOf(fndStrFiz);
                            fndStr = fndStrFiz;
                        }

                        if (startIndex != -1)
                        {
                            // Takes the text after the phrase up to " в " and trims it, so "
                            // DD.MM.YYYY в hh:mm:ss" leaves "DD.MM.YYYY" for the exact parse. A
                            // failed parse leaves regTimeDpa at default(DateTime).
                            string lastFndTxt = s.Substring(startIndex + fndStr.Length);
                            startIndex = lastFndTxt.IndexOf(" в ");
                            if (startIndex != -1)
                            {
                                lastFndTxt = lastFndTxt.Remove(startIndex).Trim();
                                DateTime.TryParseExact(lastFndTxt, DateFormat, CultureInfo.InvariantCulture,
                                    DateTimeStyles.None, out regTimeDpa);
                            }
                        }
                        else if (HdrValues != null && HdrValues.ContainsKey("SND_DATE") && !string.IsNullOrEmpty(HdrValues["SND_DATE"]))
                            DateTime.TryParseExact(HdrValues["SND_DATE"], "yyyyMMddHHmmss", CultureInfo.InvariantCulture,
                                    DateTimeStyles.None, out regTimeDpa);
                        else
                        {
                            // Reached only when neither phrase is present and there is no usable
                            // SND_DATE header, whose value is parsed as yyyyMMddHHmmss. This
                            // fallback takes the first "date в time" match anywhere in the text.
                            Regex regDateRegex = new Regex(regDateRegexStr);
                            Match match = regDateRegex.Match(s);
                            // Group 0 is the whole match, so a count above one means the named
                            // date group exists.
                            if (match.Success && match.Groups.Count > 1 && match.Groups[1].Captures.Count > 0)
                            {
                                DateTime.TryParseExact(match.Groups["date_reg"].Captures[0].Value, DateFormat, CultureInfo.InvariantCulture,
                                    DateTimeStyles.None, out regTimeDpa);
                            }
                        }

                        // The number is searched for separately from the date branches. It is the
                        // text between the label and "Підписи документа", trimmed. If the label is
                        // absent, the DOCRNN header is used instead.
                        startIndex = s.IndexOf(regNumFndStr);
                        if (startIndex != -1)
                        {
                            string regNumStr = s.Substring(startIndex + regNumFndStr.Length);
                            startIndex = regNumStr.IndexOf("Підписи документа");
                            if (startIndex != -1)
                            {
                                regNumDpa = regNumStr.Remove(startIndex).Trim();
                            }
                        }
                        else if (HdrValues != null && HdrValues.ContainsKey("DOCRNN") && !string.IsNullOrEmpty(HdrValues["DOCRNN"]))
                            regNumDpa = HdrValues["DOCRNN"];


                    }
                    // Runs even when the parsed text was empty. In that case the document is
                    // updated with default(DateTime) and an empty number.
                    regTime = regTimeDpa;
                    regNum = regNumDpa;
                    ObjHelper.GetNakl.FillSEND_DPA_InfoInNakl(CardCode, regTimeDpa, regNumDpa);
                    
                }
                catch
                {
                    // ignored
                }
            }
        }
		#endregion

        /// <summary>
        /// Builds a comma-separated address from the row's columns, skipping empty ones. DBNull
        /// converts to an empty string, so nulls are skipped too. Each part is written with a
        /// trailing ", ", and the final TrimEnd strips the last one. A null row gives an empty
        /// string.
        /// </summary>
        public static string GetAddress(DataRow drv)
        {
            StringBuilder sbAdress = new StringBuilder();
            if (drv != null)
            {
                if (!string.IsNullOrEmpty(drv["ZIP"].ToString()))
                    sbAdress.Append(drv["ZIP"].ToString() + ", ");
                if (!string.IsNullOrEmpty(drv["REGIONNAME"].ToString()))
                    sbAdress.Append(drv["REGIONNAME"].ToString() + ", ");
                if (!string.IsNullOrEmpty(drv["AREANAME"].ToString()))
                    sbAdress.Append(drv["AREANAME"].ToString() + " р-н, ");
                if (!string.IsNullOrEmpty(drv["LOCALITYNAME"].ToString()))
                    sbAdress.Append(drv["LOCALITYNAME"].ToString() + ", ");
                if (!string.IsNullOrEmpty(drv["STREETNAME"].ToString()))
                {
                    // The street gets its category name as a prefix, or "вулиця" when the category
                    // is empty.
                    if (!string.IsNullOrEmpty(drv["STREETCATNAME"].ToString()))
                        sbAdress.Append(drv["STREETCATNAME"].ToString() + " ");
                    else
                        sbAdress.Append("вулиця ");
                    sbAdress.Append(drv["STREETNAME"].ToString() + ", ");
                }
                if (!string.IsNullOrEmpty(drv["BUILDNUM"].ToString()))
                    sbAdress.Append(drv["BUILDNUM"].ToString() + ", ");
                if (!string.IsNullOrEmpty(drv["BUILDLETTER"].ToString()))
                {
                    // Drops the ", " that ended the previous part, so the building letter joins
                    // the number. For example, "12, " followed by letter "А" becomes "12/А, ".
                    sbAdress.Remove(sbAdress.ToString().LastIndexOf(","), 2);
                    sbAdress.Append("/" + drv["BUILDLETTER"].ToString() + ", ");
                }
                if (!string.IsNullOrEmpty(drv["CORPSNUM"].ToString()))
                    sbAdress.Append("корп. " + drv["CORPSNUM"].ToString() + ", ");
                if (!string.IsNullOrEmpty(drv["APARTNUM"].ToString()))
                {
                    // "офіс" is the default label. When APARTTYPE is set, its SHORTNAME from the
                    // HBDMAINO_KVTYPE reference book, looked up by NUM, replaces it if that name
                    // is not empty.
                    string typeAdr = "офіс";
                    if (!string.IsNullOrEmpty(drv["APARTTYPE"].ToString()))
                    {
                        string typeAdrNumId = ((Dictionary<string, object>)ObjHelper.GetRefBook.GetRecordDirect("HBDMAINO_KVTYPE", "NUM", drv["APARTTYPE"].ToString()))["SHORTNAME"].ToString();
                        if (!string.IsNullOrEmpty(typeAdrNumId)) typeAdr = typeAdrNumId;
                    }
                    sbAdress.Append(typeAdr + " " + drv["APARTNUM"].ToString() + ", ");
                }
            }
            return sbAdress.ToString().TrimEnd(' ', ',');
        }
        
        //выделяем домен и имя пользователя, если имя пользователя представлено в виде username@domain или domain\username
        //proxyLogin - имя пользователя, proxyDomain - домен, к которому принадлежит пользователь, возвращаемое значение - true, если имя пользоавателя имело доменное имя(1-я сигнатура строки) или false - 2-я сигнатура строки
        public static bool GetDomainUserLoginPair(string rawLogin, out string proxyLogin, out string proxyDomain)
        {
            proxyDomain = null;
            proxyLogin = rawLogin;
            string[] pair = rawLogin.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
            if (pair.Length == 2)//username@domain
            {
                proxyLogin = pair[0];
                proxyDomain = pair[1];
            }
            else
            {
                pair = rawLogin.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                if (pair.Length == 2)//domain\username
                {
                    proxyLogin = pair[1];
                    proxyDomain = pair[0];
                }
            }
            return pair.Length == 2;
        }

        public static bool CheckIs64bitOS()
        {
            // An 8-byte pointer means the process itself is 64-bit.
            if (IntPtr.Size == 8) //64-bit programs run only on Win64
            {
                return true;
            }
            else  // We know program is running on Win32. Is OS 32 or 64-bit?
            {
                // On Windows version 5.1 or later, a 32-bit process asks IsWow64Process whether it
                // runs under 64-bit emulation. If that call fails, the result is false.
                if ((Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1) ||
                   Environment.OSVersion.Version.Major >= 6)
                {   // Minimum: XPSP2, WS03  
                    using (Process p = Process.GetCurrentProcess())
                    {
                        bool retVal;
                        return !WinApi.IsWow64Process(p.Handle, out retVal) ? false : retVal;
                    }
                }
                else
                {
                    return false;   // not Win64; must be 32-bit-only OS 
                }
            }
        }

        public static void SetButtonStatesSimultaneously(params ZButtonState[] buttonStates)
        {
            // Does nothing when the main window is not set. Names with no matching tool are
            // skipped.
            if (Globals.MainWindow != null)
            {
                ToolBase firstBtn = null;
                try
                {
                    for (int i = 0; i < buttonStates.Length; i++)
                    {
                        ToolBase btn = Globals.MainWindow.GetMenuItemByName(buttonStates[i].Name);
                        if (btn != null)
                        {
                            // Only the first button found opens an update batch on its toolbars
                            // manager, and finally closes that same batch.
                            if (firstBtn == null)
                            {
                                firstBtn = btn;
                                firstBtn.ToolbarsManager.BeginUpdate();
                            }
                            // Visible and Enabled are written only when they differ, to avoid
                            // needless property-change work.
                            if (btn.SharedProps.Visible != buttonStates[i].Visible)
                                btn.SharedProps.Visible = buttonStates[i].Visible;
                            if (btn.SharedProps.Enabled != buttonStates[i].Enabled)
                                btn.SharedProps.Enabled = buttonStates[i].Enabled;
                        }
                    }
                }
                finally
                {
                    if (firstBtn != null) firstBtn.ToolbarsManager.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Returns true to go ahead and false when the user answers No or Cancel. With no signing
        /// data it returns true without asking. When there are no signers but the form is a
        /// contribution form, a second question is asked.
        /// </summary>
        public static bool CheckSigners(long cardcode, bool showNewDocVersionMsg = false)
        {
            byte[] body;
            (ObjHelper.GetReps as IReps).GetDocumentSigningData(cardcode, null, out body);
            if (body != null)
            {
                StringBuilder sb = new StringBuilder();

                MessageParsingData.OpInfo opInfo;
                DocOpParser.ParseOpBlock(body, false, out opInfo);
                if (opInfo != null && opInfo.Signers != null && opInfo.Signers.Count > 0)
                {
                    // Each signer becomes its own line: title, DRFO and name separated by spaces.
                    foreach (MessageParsingData.OpSigner signerData in opInfo.Signers)
                    {
                        sb.AppendLine();
                        sb.Append(signerData.Title);
                        sb.Append(" ");
                        sb.Append(signerData.DRFO);
                        sb.Append(" ");
                        sb.Append(signerData.Name);
                    }
                }
                body = null;

                if (sb.Length > 0)
                {
                    // showNewDocVersionMsg picks the inline warning that a new version will be
                    // created. Otherwise the DelSigners resource text is used. Both insert the
                    // signer list.
                    DialogResult res = MsgBox.Show(
                        !showNewDocVersionMsg ? 
                        string.Format(Resource.DelSigners, sb.ToString()) :
                        string.Format("Увага! Документ містить підписи:\r\n{0}\r\nДля редагування документа буде створена нова версія.\r\nПродовжити?", sb), 
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (res == DialogResult.No || res == DialogResult.Cancel)
                        return false;
                }
                else if (ContibutionFunc.IsContributionFormYrl((ObjHelper.GetReps as IReps).GetFormCodeByCardCode(cardcode)))
                {
                    if (MsgBox.Show(Resource.DelSigner, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True only when signing data exists, parses to op info, and lists at least one signer.
        /// </summary>
        public static bool IsDocSigned(long cardcode)
        {
            byte[] body;
            (ObjHelper.GetReps as IReps).GetDocumentSigningData(cardcode, null, out body);
            if (body != null)
            {
                MessageParsingData.OpInfo opInfo;
                DocOpParser.ParseOpBlock(body, false, out opInfo);
                if (opInfo == null) return false;

                return opInfo.Signers != null && opInfo.Signers.Count > 0;
            }
            else
                return false;
        }

        public static string GetFilterConfigString(Dictionary<string, string> cfg)
        {
            // Looks up the per-firm key first, such as "filter-config7" for firm 7, then the base
            // key. Returns null when neither is present.
            string key = SETK_FILTER_CONF + Globals.CurrentFirm.ToString();
            string res;
            if (!cfg.TryGetValue(key, out res))
                if (!cfg.TryGetValue(SETK_FILTER_CONF, out res))
                    return null;

            return res;
        }

        public static bool CheckFilterEnabled(Dictionary<string, string> cfg)
        {
            // Per-firm key first, then the base key. Only a value equal to "TRUE" ignoring case
            // counts, so "True" from SetFilterEnabled reads back as enabled and a missing key as
            // disabled.
            string key = SETK_FILTER + Globals.CurrentFirm.ToString();
            string res;
            if (!cfg.TryGetValue(key, out res))
                cfg.TryGetValue(SETK_FILTER, out res);

            return !string.IsNullOrEmpty(res) && res.ToUpper() == "TRUE";
        }

        public static void SetFilterConfigString(Dictionary<string, string> cfg, string cfgString)
        {
            // A null config is stored as an empty string, always under the per-firm key.
            cfg[SETK_FILTER_CONF + Globals.CurrentFirm.ToString()] = cfgString ?? string.Empty;
        }

        public static void SetFilterEnabled(Dictionary<string, string> cfg, bool val)
        {
            // Stores bool.ToString(), "True" or "False", which CheckFilterEnabled reads back.
            cfg[SETK_FILTER + Globals.CurrentFirm.ToString()] = val.ToString();
        }

        /// <summary>
        /// Handle returned by ShowWait or ShowWaitCanceled, shared by both Run methods. Null means
        /// no wait window is shown.
        /// </summary>
        private static object wait = null;
        /// <summary>
        /// Guards creating and hiding the shared wait window.
        /// </summary>
        private static object locker = new object();
        /// <summary>
        /// Number of Run calls in progress. The window is hidden only when it drops below one.
        /// </summary>
        private static int runCount = 0;

        public static void MarkDocOpReaded(UreadDocType uReadDocType, long cardcode, long userID, DocSendStt sendStt)
        {
            // The mail indicator is refreshed only when the mark changed at least one row and the
            // type is one of the four listed.
            int rowsCount = ObjHelper.GetReps.MarkDocOpReaded(uReadDocType, cardcode, userID, sendStt);
            if (rowsCount > 0)
            {
                if (
                    uReadDocType == UreadDocType.InReceipt ||
                    uReadDocType == UreadDocType.OutReceipt ||
                    uReadDocType == UreadDocType.InProcessDoc ||
                    uReadDocType == UreadDocType.InCorrespondence
                )
                    Globals.MainWindow.ResetMailMsgCtrl(false, true, false);
            }
        }

        /// <summary>
        /// Starts the delegate on a new thread and polls Join every 100 ms. During the first polls
        /// the UI is not pumped. When the eleven-count is passed, on about the twelfth timed-out
        /// poll (roughly 1.2 s), the wait window appears. After that each poll calls DoEvents so
        /// the UI stays responsive.
        /// </summary>
        public static void RunInThread(ThreadStart runDelegate)
        {
            runCount++;
            int i = 0;
            try
            {
                Thread thr = new Thread(runDelegate);
                thr.Start();
                while (!thr.Join(100))
                {
                    if (wait == null)
                    {
                        if (i > 10)
                        {
                            lock (locker)
                            {
                                // Checked again inside the lock so two overlapping calls cannot
                                // both open a window.
                                if (wait == null)
                                    wait = Globals.MainWindow.ShowWait(Resource.Waiting);
                            }
                        }
                        i++;
                    }
                    else
                        Application.DoEvents();
                }
            }
            finally
            {
                lock (locker)
                {
                    runCount--;
                    // The last call to finish hides the window and resets the counter to zero, so
                    // a count that went below one does not carry over.
                    if (runCount < 1)
                        if (wait != null)
                        {
                            Globals.MainWindow.HideWait(wait);
                            wait = null;
                            runCount = 0;
                        }
                }
            }
        }

        /// <summary>
        /// Same flow as RunInThread, with a Task and 200 ms polls, so the window appears after
        /// about 2.4 s. The caller's message is shown, and a cancel button is added when a handler
        /// is given.
        /// </summary>
        public static void RunInThreadWithMsg(Action runDelegate, string msg, EventHandler CancelButtonClick = null)
        {
            runCount++;
            int i = 0;
            try
            {
                Task task = new Task(runDelegate);
                task.Start();
                while (!task.Wait(200))
                {
                    if (wait == null)
                    {
                        if (i > 10)
                        {
                            lock (locker)
                            {
                                if (wait == null)
                                {
                                    if (CancelButtonClick == null)
                                        wait = Globals.MainWindow.ShowWait(msg);
                                    else
                                        wait = Globals.MainWindow.ShowWaitCanceled(msg, CancelButtonClick);
                                }
                            }
                        }
                        i++;
                    }
                    else
                        Application.DoEvents();
                }
            }
            catch (AggregateException ae)
            {
                Logger.LogException(ae);
                // Failures inside the task reach the caller through Wait as an AggregateException.
                // They are logged, and only an inner IOException is rethrown. Other failures are
                // not rethrown.
                if (ae.InnerException is IOException)
                    throw ae.InnerException;
            }
            finally
            {
                lock (locker)
                {
                    runCount--;
                    if (runCount < 1)
                        if (wait != null)
                        {
                            Globals.MainWindow.HideWait(wait);
                            wait = null;
                            runCount = 0;
                        }
                }
            }
        }

        public static void RunInMainThread(ThreadStart runDelegate)
        {
            if (Globals.MainWindow != null)
            {
                Form frm = Globals.MainWindow as Form;
                // Calls from another thread are marshalled synchronously to the main form's
                // thread, and exceptions from Invoke reach the caller. When no marshalling is
                // needed, or the window is missing, disposed or not a Form, the delegate runs on
                // the calling thread with its exceptions swallowed.
                if (frm != null && !frm.IsDisposed && frm.InvokeRequired)
                    frm.Invoke(runDelegate);
                else
                {
                    try
                    {
                        runDelegate.Invoke();
                    }
                    catch { }
                }
            }
            else
            {
                try
                {
                    runDelegate.Invoke();
                }
                catch { }
            }
        }

        /// <summary>
        /// Выполнение делегата в потоке, создавшем контрол, или в потоке UI, если контрол не задан или уже удалён 
        /// </summary>
        /// <param name="runDelegate">Делегат на выполнения</param>
        /// <param name="control">Контрол, от потока которого можно выполнить делегат</param>
        public static void RunInControlThread(ThreadStart runDelegate, Control control)
        {
            if (control == null)
            {
                RunInMainThread(runDelegate);
            }
            else
            {
                try
                {
                    // A disposed control, or one not needing Invoke, runs the delegate on the
                    // calling thread. In this branch exceptions are swallowed whether or not
                    // Invoke was used.
                    if (control != null && !control.IsDisposed && control.InvokeRequired)
                        control.Invoke(runDelegate);
                    else
                        runDelegate.Invoke();
                }
                catch { }
            }
        }

        public static void CopyStream(Stream streamIn, Stream streamOut)
        {
            // Copies from the input's current position until Read returns 0. Neither stream is
            // rewound, flushed or closed.
            byte[] bufIn = new byte[BLK_SIZE];
            int nbytes;
            while ((nbytes = streamIn.Read(bufIn, 0, bufIn.Length)) > 0)
                streamOut.Write(bufIn, 0, nbytes);
        }

        public static DateTime? ParseDate(string date)// method Parse can`t parse string "dd.MM.yyyy" when current culture is "en-US"
        {
            DateTime dt;
            // Returns null for null or non-matching input. Because dd and MM need two digits, a
            // single-digit day or month fails.
            return DateTime.TryParseExact(date, DateFormat,
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) ? dt : (DateTime?)null;
        }
    }

    /// <summary>
    /// Desired state for one toolbar tool, passed to SetButtonStatesSimultaneously, which finds the
    /// tool by Name through GetMenuItemByName.
    /// </summary>
    public class ZButtonState
    {
        public string Name;
        public bool Visible; 
        public bool Enabled; 

        public ZButtonState(string name, bool visible, bool enabled)
        {
            Name = name;
            Visible = visible;
            Enabled = enabled;
        }
    }
}
