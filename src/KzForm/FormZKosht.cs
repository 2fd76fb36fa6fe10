/*
 * Lets the user pick which estimate-change documents of the current firm to export for a chosen
 * year and month, and shows the budget export dialogs with a background export. Run opens
 * FormZKosht modally with a starting date. Load fills the year and period combos, then FillGrid
 * loads the month's documents into a grid with a checkbox column. The OK button checks the
 * selection before closing the dialog, and Run then turns the checked rows into card codes and a
 * file-name prefix. ExpBudget opens FormExpBudget, then builds the files on a worker thread and
 * copies them into the chosen folder while the UI keeps pumping messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

using Common.UI;
using ZvitInterface;
using ZvitClientInterface.Client;
using DMF.Config;

namespace ZvitClientInterface.KzForm
{
    public partial class FormZKosht : FormZBase
    {
        public FormZKosht()
        {
            InitializeComponent();

            // Button styling is applied to Cancel only, and not at all in Bank interop mode.
            if (Globals.InteropMode != PrgInteropMode.Bank)
            {
                CustomControls.SetButtonsStyle(new SimpleButton[] { btnCancel });
            }
        }

        /// <summary>
        /// Passed to the document query and cast to EPeriodType for the period name; no member of
        /// this class assigns it, so it holds 0.
        /// </summary>
        private int PerType;
        private DateTime PerDate;
        private string year = String.Empty;
        /// <summary>
        /// Read once when the form is built and used only to get the organisation's start date for
        /// the year list.
        /// </summary>
        private long IdOrg = ZvitClientInterface.Client.Globals.CurrentFirm;

        /// <summary>
        /// Returns the CARDCODE values of the checked rows, or an empty list if the dialog is
        /// cancelled; fileName gets "Zmglv_" for the first export type and "Zminv_" for the second.
        /// </summary>
        public static List<long> Run(DateTime perDate, ref string fileName)
        {
            using (var frm = new FormZKosht())
            {                
                frm.PerDate = perDate;
                // Stored so FillYears can select this year in the combo on load.
                frm.year = perDate.Year.ToString();
                
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    fileName = frm.uosFormType.CheckedIndex == 0 ? "Zmglv_" : "Zminv_";
                    // Called inside the using block because it reads the grid, which is disposed
                    // once the block ends.
                    return frm.GetCardCodes();
                }
            }
            return new List<long>();
        }

        private void FillGrid()
        {
            // The combo index is zero-based, so index 2 gives month 3 and PerDate becomes 1 March
            // of the chosen year; the year text must parse as an integer.
            int Month = ucePeriod.SelectedIndex + 1;
            PerDate = new DateTime(Convert.ToInt32(uceYear.Text), Month, 1);
            DataTable dt = null;
            List<string> shapki = new List<string>() { "FDK0SH03", "FDPLAZ03" };
            dt = ZvitInterface.ObjHelper.GetReps.GetDocsZKosht(ZvitClientInterface.Client.Globals.CurrentFirm, PerDate, PerType, shapki);
            // On a null result the grid keeps whatever it showed before.
            if (dt == null) return;
            // Source rows are copied into a fresh table so the grid has an editable CHK column,
            // starting at 0 (unchecked), next to the read-only fields.
            DataTable tb = new DataTable();
            tb.Columns.Add("CHK", typeof(int));
            tb.Columns.Add("CHARCODE", typeof(string));
            tb.Columns.Add("NAME", typeof(string));
            tb.Columns.Add("MODDATE", typeof(DateTime));
            tb.Columns.Add("CARDCODE", typeof(long));
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    DataRow rowtb = tb.NewRow();
                    rowtb.BeginEdit();
                    rowtb["CHK"] = 0;
                    rowtb["CHARCODE"] = row["CHARCODE"];
                    rowtb["NAME"] = row["DOCNAME"];
                    rowtb["MODDATE"] = row["MODDATE"];
                    rowtb["CARDCODE"] = row["CARDCODE"];
                    rowtb.EndEdit();
                    tb.Rows.Add(rowtb);
                }
            }
            // Column captions and styles are set after binding, because the band's columns only
            // exist once DataSource is assigned.
            UGrid.DataSource = tb;
            UGrid.DisplayLayout.Bands[0].Columns["NAME"].Header.Caption = "Найменування";
            UGrid.DisplayLayout.Bands[0].Columns["NAME"].CellActivation = Activation.NoEdit;
            UGrid.DisplayLayout.Bands[0].Columns["CHARCODE"].Header.Caption = "Код";
            UGrid.DisplayLayout.Bands[0].Columns["CHARCODE"].CellActivation = Activation.NoEdit;
            UGrid.DisplayLayout.Bands[0].Columns["CHK"].Header.Caption = string.Empty;
            UGrid.DisplayLayout.Bands[0].Columns["CHK"].Style = ColumnStyle.CheckBox;
            UGrid.DisplayLayout.Bands[0].Columns["MODDATE"].Header.Caption = "Дата модифікації";
            UGrid.DisplayLayout.Bands[0].Columns["MODDATE"].Format = "dd.MM.yyyy HH:mm";
            UGrid.DisplayLayout.Bands[0].Columns["MODDATE"].CellActivation = Activation.NoEdit;
            // CARDCODE stays hidden but is what GetCardCodes returns for the checked rows.
            UGrid.DisplayLayout.Bands[0].Columns["CARDCODE"].Hidden = true;
            UGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ExtendLastColumn;
        }

        private List<long> GetCardCodes()
        {
            List<long> cardCodes = new List<long>();
            foreach (UltraGridRow dr in UGrid.Rows)
            {
                // CHK is an int column, so the unboxing cast matches the type set in FillGrid.
                if ((int)dr.Cells["CHK"].Value == 1)
                {
                    cardCodes.Add(Convert.ToInt64(dr.Cells["CARDCODE"].Value));
                }
            }
            return cardCodes;
        }

        private void FormZKosht_Load(object sender, EventArgs e)
        {
            // The handlers are detached while the combos are filled, so that each Items change or
            // Text assignment does not reload the grid; FillGrid runs once at the end.
            ucePeriod.ValueChanged -= ucePeriod_ValueChanged;
            uceYear.ValueChanged -= uceYear_ValueChanged;

            DateTime orgDataBeg = ZvitInterface.ObjHelper.GetOrg.GetOrgDateBeg(IdOrg);
            FillYears(orgDataBeg);
            FillPeriod(EPeriodType.Month);
            // Overrides the first-item default set by FillPeriod with the period name for PerDate.
            ucePeriod.Text = PeriodInfo.GetPeriodAnsiName(PerDate, (EPeriodType)PerType);

            ucePeriod.ValueChanged += ucePeriod_ValueChanged;
            uceYear.ValueChanged += uceYear_ValueChanged;

            FillGrid();
        }

        private void FillYears(DateTime orgDataBeg)
        {
            uceYear.Items.Clear();
            // Offers one year before the organisation's start through one year after the current
            // year; a start in 2015 with the clock in 2024 gives 2014 to 2025.
            for (int i = orgDataBeg.Year - 1; i <= DateTime.Now.Year + 1; i++)
            {
                uceYear.Items.Add(i);
            }

            if (!String.IsNullOrEmpty(this.year)) // Если что то выбрано в года, возвращаемся на него
            {
                uceYear.Text = year;
            }
        }

        private void FillPeriod(EPeriodType dpt)
        {
            ucePeriod.Items.Clear();
            // Only periods whose type matches dpt are added; Items[0] below needs at least one
            // match.
            List<ZvitInterface.PeriodInfo> periods = ZvitInterface.ObjHelper.GetReps.GetPeriodList(false);
            foreach (ZvitInterface.PeriodInfo item in periods)
            {
                if (item.PerType == dpt)
                {
                    ucePeriod.Items.Add(item);
                }
            }
            ucePeriod.Text = ucePeriod.Items[0].ToString();
        }

        private void uceYear_ValueChanged(object sender, EventArgs e)
        {
            FillGrid();
        }

        private void ucePeriod_ValueChanged(object sender, EventArgs e)
        {
            FillGrid();
        }

        /// <summary>
        /// Validates on CHARCODE instead of CARDCODE so that two documents of the same report code
        /// can be caught.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            List<string> cardCodes = new List<string>();
            foreach (UltraGridRow dr in UGrid.Rows)
            {
                if ((int)dr.Cells["CHK"].Value == 1)
                {
                    cardCodes.Add(dr.Cells["CHARCODE"].Value.ToString());
                }
            }
            if (cardCodes.Count == 0)
            {
                MsgBox.Show("Відсутні форми для експорту", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // At most two rows may be checked, and two must have different codes; FDK0SH03 with
            // FDPLAZ03 passes, while two FDK0SH03 rows or any three rows are rejected.
            if (cardCodes.Count > 2 || (cardCodes.Count == 2 && cardCodes[0] == cardCodes[1]))
            {
                MsgBox.Show("Експорт можливий лише для одного звіту FDK0SH03 та/або FDPLAZ03", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // btnOk has no DialogResult of its own, so the dialog closes only here, after the
            // checks pass.
            DialogResult = DialogResult.OK;
        }
    }

    public class ExpBudget
    {
        /// <summary>
        /// Runs the quarterly or yearly budget export: FormExpBudget fills the ref values (checked
        /// forms, folder, codes, period), and if it returns true the files are generated on the
        /// server and copied into ExportFolder.
        /// </summary>
        public void ShowExpFrm_QuartedYearForms(DateTime PerDate, EPeriodType PerType, long IdOrg, bool isYear, bool isConsoled, bool isCorp, bool getDocsByCardCode = false)
        {
            List<BudgetForm> checkedList = new List<BudgetForm>();
            string ExportFolder = string.Empty;
            string CodRozMer = string.Empty;
            string UDK = string.Empty;
            string RAY = string.Empty;
            string RVDK = string.Empty;
            string KPKV = string.Empty;
            DkuFrmPeriodType periodType = DkuFrmPeriodType.Quarter;
            if (isYear)
            {
                periodType = DkuFrmPeriodType.Year;
            }
            // In year mode the period type passed on is replaced by 30; otherwise it is the
            // numeric value of PerType.
            int PT = periodType == DkuFrmPeriodType.Year ? 30 : (int)PerType;
            DateTime PD = PerDate;
            List<BudgetForm> forms = ZvitInterface.KZForms.KZBudgetForms.GetForms(PerDate, (isYear ? BudgetFormsType.Years : BudgetFormsType.Quarters));
            bool formOk = ZvitClientInterface.KzForm.FormExpBudget.CallFormExpBudget(IdOrg, periodType, forms, ref checkedList, ref ExportFolder, ref CodRozMer, ref PT, ref PD, ref UDK, ref RAY, ref RVDK, ref KPKV, getDocsByCardCode);
            if (formOk)
            {
                object w = null;
                // The wait control is refreshed at once so it paints before the worker starts.
                w = Client.Globals.MainWindow.ShowWait(Properties.Resource.WaitingExportDBF);
                (w as UserControl).Refresh();
                Exception threadError = null;
                bool exportOk = false;
                try
                {
                    // The export runs on a worker thread. Errors inside it are logged there and
                    // rethrown to the outer catch once the thread ends.
                    System.Threading.Thread workThread = new System.Threading.Thread((System.Threading.ThreadStart)(() =>
                    {
                        try
                        {
                            List<string> exported = ZvitInterface.ObjHelper.GetReps.BudgetQuartedYearToBDF(IdOrg, isYear, isConsoled, isCorp, checkedList, PD, PT, CodRozMer, UDK, RAY, RVDK, KPKV, getDocsByCardCode);
                            // An empty or null result leaves exportOk false, so neither a success
                            // nor an error message is shown.
                            if (exported == null || exported.Count == 0) return;
                            foreach (string fn in exported)
                            {
                                // Each server path is fetched as bytes and written under its bare
                                // file name; a null download is skipped without error.
                                byte[] fileBytes = ZvitInterface.ObjHelper.Progress.GetFileFromServer(fn);
                                if (fileBytes != null)
                                {
                                    System.IO.File.WriteAllBytes(System.IO.Path.Combine(ExportFolder, System.IO.Path.GetFileName(fn)), fileBytes);
                                }
                            }
                            //Delete temporary folder with DBF-files:
                            ZvitInterface.ObjHelper.Progress.DeleteFolder(System.IO.Path.GetDirectoryName(exported[0]), true);
                            // Set only after every file is handled and the temporary folder is
                            // deleted; the main thread reads it after Join returns.
                            exportOk = true;
                        }
                        catch (Exception ex)
                        {
                            threadError = ex;
                            Logger.LogException("ExpBudget.ShowExpFrm_QuartedYearForms", ex, "Inside thread");
                        }
                    }));
                    workThread.Start();
                    // Joining with a 300 ms timeout and calling DoEvents keeps the main window
                    // responsive while the worker runs.
                    while (!workThread.Join(300))
                    {
                        Application.DoEvents();
                    }
                    // Throwing here sends worker errors to the same catch as errors on the main
                    // thread, so both show the ExpErr message.
                    if (threadError != null) throw threadError;
                }
                catch (Exception ex)
                {
                    MsgBox.Show(string.Format(Properties.Resource.ExpErr, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Logger.LogException("ExpBudget.ShowExpFrm_QuartedYearForms", ex);
                }
                finally
                {
                    // Runs in finally so the wait indicator is removed even when the export fails.
                    if (w != null) Client.Globals.MainWindow.HideWait(w);
                }
                if (exportOk) MsgBox.Show(string.Format(Properties.Resource.ExpSuccess, ExportFolder), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Same flow as the quarterly/yearly export, but offers all budget forms with any period
        /// type, keeps PerType as given and builds the files with BudgetToBDF using the current
        /// firm's EDRPOU.
        /// </summary>
        public void ShowExpFrm(DateTime PerDate, EPeriodType PerType, long idOrg, bool isConsoled, bool isCorp, bool getDocsByCardCode = false)
        {
            List<BudgetForm> checkedList = new List<BudgetForm>();
            string ExportFolder = string.Empty;
            string CodRozMer = string.Empty;
            string UDK = string.Empty;
            string RAY = string.Empty;
            string RVDK = string.Empty;
            string KPKV = string.Empty;
            int PT = (int)PerType;
            DateTime PD = PerDate;
            List<BudgetForm> forms = ZvitInterface.KZForms.KZBudgetForms.GetForms(PerDate, BudgetFormsType.All);
            bool formOk = ZvitClientInterface.KzForm.FormExpBudget.CallFormExpBudget(idOrg, DkuFrmPeriodType.Any, forms, ref checkedList, ref ExportFolder, ref CodRozMer, ref PT, ref PD, ref UDK, ref RAY, ref RVDK, ref KPKV, getDocsByCardCode);
            if (formOk)
            {
                object w = null;
                w = Client.Globals.MainWindow.ShowWait(Properties.Resource.WaitingExportDBF);
                (w as UserControl).Refresh();
                Exception threadError = null;
                bool exportOk = false;
                try
                {
                    System.Threading.Thread workThread = new System.Threading.Thread((System.Threading.ThreadStart)(() =>
                    {
                        try
                        {
                            // Runs on the worker thread with the values FormExpBudget returned;
                            // the downloads and the deletion of the temporary folder below follow
                            // the same order as in the quarterly/yearly export.
                            List<string> exported = ZvitInterface.ObjHelper.GetReps.BudgetToBDF(Client.Globals.CurrentFirmEDRPOU, idOrg, isConsoled, isCorp, checkedList, PD, PT, CodRozMer, UDK, RAY, RVDK, KPKV, getDocsByCardCode);
                            if (exported == null || exported.Count == 0) return;
                            foreach (string fn in exported)
                            {
                                byte[] fileBytes = ZvitInterface.ObjHelper.Progress.GetFileFromServer(fn);
                                if (fileBytes != null)
                                {
                                    System.IO.File.WriteAllBytes(System.IO.Path.Combine(ExportFolder, System.IO.Path.GetFileName(fn)), fileBytes);
                                }
                            }
                            //Delete temporary folder with DBF-files:
                            ZvitInterface.ObjHelper.Progress.DeleteFolder(System.IO.Path.GetDirectoryName(exported[0]), true);
                            exportOk = true;
                        }
                        catch (Exception ex)
                        {
                            threadError = ex;
                            Logger.LogException("ExpBudget.ShowExpFrm", ex, "Inside thread");
                        }
                    }));
                    workThread.Start();
                    // Pumps UI messages every 300 ms until the worker ends; any error it caught is
                    // rethrown just after.
                    while (!workThread.Join(300))
                    {
                        Application.DoEvents();
                    }
                    if (threadError != null) throw threadError;
                }
                catch (Exception ex)
                {
                    MsgBox.Show(string.Format(Properties.Resource.ExpErr, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Logger.LogException("ExpBudget.ShowExpFrm", ex);
                }
                finally
                {
                    if (w != null) Client.Globals.MainWindow.HideWait(w);
                }
                // Shown after the wait control is hidden, and only when every step on the worker
                // finished.
                if (exportOk) MsgBox.Show(string.Format(Properties.Resource.ExpSuccess, ExportFolder), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }
}
