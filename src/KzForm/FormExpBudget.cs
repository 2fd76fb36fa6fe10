/*
 * Shows a modal dialog where the user picks budget report forms of one organisation for a chosen
 * year and period, and on export hands the checked forms, the entered codes and a newly created
 * output directory back to the caller. CallFormExpBudget fills the instance fields, shows the
 * dialog over a wait screen and copies results into its ref parameters only when the dialog ends
 * with OK. Load seeds the form-type radio set, the year list and the period combo with the combo
 * handlers detached, then calls FillGrid once. FillGrid turns the chosen form type, period and
 * year into PerType and PerDate and asks the server for matching forms. Changing the year or
 * period reruns FillGrid, and btnOk_Click validates the selection, asks for a folder and creates a
 * numbered subfolder before closing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using Infragistics.Win.UltraWinEditors;
using System.IO;
using ZvitInterface;
using static ZvitInterface.ObjHelper;
using ZvitClientInterface.Client;
using ZvitClientInterface;
using ZvitClientInterface.KzForm;
using Common.UI;
using static Common.UI.CustomControls;
using ZvitClientInterface.Properties;
using DevExpress.XtraEditors;

namespace ZvitClientInterface.KzForm
{
    public partial class FormExpBudget : FormZBase
    {
        /// <summary>
        /// Period kind of the caller's form set. Any value other than Month disables the code
        /// fields and the form-type radio set in Load and skips the code checks in btnOk_Click. For
        /// Quarter and Year, FillGrid queries GetDKUFormForExport with the caller's own charcodes.
        /// </summary>
        private DkuFrmPeriodType DkuFormsPT = DkuFrmPeriodType.Month;
        /// <summary>
        /// Reporting date. The caller seeds it, Load may move it for Quarter or Year, every
        /// FillGrid call rebuilds it, and it is returned on OK.
        /// </summary>
        private DateTime PerDate;
        /// <summary>
        /// Starts at -1. Load casts the caller's value to EPeriodType to check a radio item, and
        /// FillGrid then overwrites it with 0, 10, 30, 20 or 25 according to the checked item. Any
        /// value that matches no case in Load leaves the radio set unchecked.
        /// </summary>
        private int PerType = -1;
        /// <summary>
        /// Year from the caller's PerDate as text. FillYears puts it into uceYear only when it is
        /// not empty.
        /// </summary>
        private string year = string.Empty;
        private string CodeRoz { get { return txtCodeRoz.Text; } }
        /// <summary>
        /// Set by btnOk_Click to the full path of the created BOX(n) folder and returned as
        /// ExportPath.
        /// </summary>
        private string catalogName = string.Empty;
        /// <summary>
        /// Forms supplied by the caller. FillGrid shows only server rows whose charcode is found
        /// here. In Quarter and Year mode these forms are also the charcodes sent to the query.
        /// </summary>
        private List<BudgetForm> lstBF;
        /// <summary>
        /// When true, the grid gets creation date, modification date, author and a hidden CARDCODE
        /// column, and selectedLstBF copies CARDCODE into each returned form.
        /// </summary>
        private bool _getDocsByCardCode;
        /// <summary>
        /// Defaults to the current firm. CallFormExpBudget replaces it with orgId before the dialog
        /// loads.
        /// </summary>
        private long IdOrg = Globals.CurrentFirm;

        /// <summary>
        /// Outside the operational interop mode, the cancel button gets the shared SimpleButton
        /// style.
        /// </summary>
        public FormExpBudget()
        {
            InitializeComponent();
            if (Globals.InteropMode != PrgInteropMode.InteropOperational)
            {
                CustomControls.SetButtonsStyle(new SimpleButton[] { btnCancel });
            }
        }

        /// <summary>
        /// Builds a new list on every read from the rows whose CHK cell holds the int 1, taking
        /// code and name from the grid. Each form gets EPeriodType.None, so the period travels
        /// separately through PerType and PerDate.
        /// </summary>
        private List<BudgetForm> selectedLstBF
        {
            get
            {
                List<BudgetForm> result = new List<BudgetForm>();
                foreach (UltraGridRow ugr in UGrid.Rows)
                {
                    if ((int)ugr.Cells["CHK"].Value == 1)
                    {
                        // Code and name come from the grid cells, which FillGrid filled from the
                        // matching lstBF entry.
                        BudgetForm bf = new BudgetForm(ugr.Cells["CHARCODE"].Value.ToString(), ugr.Cells["NAME"].Value.ToString(), EPeriodType.None);
                        if (_getDocsByCardCode)
                        {
                            // The CARDCODE column exists only when _getDocsByCardCode is true,
                            // which is why this read sits under the same flag.
                            bf.cardcode = Convert.ToInt64(ugr.Cells["CARDCODE"].Value);
                        }
                        result.Add(bf);
                    }
                }
                return result;
            }

        }

        /// <summary>
        /// Static entry point. It copies the arguments into a new dialog, shows it and returns true
        /// only when the user confirmed the export. The ref arguments lst, ExportPath, CodRozMer,
        /// PerType, PerDate, UDK, RAY, RVDK and KPKV are overwritten only in that case. On cancel
        /// they keep the caller's values.
        /// </summary>
        public static bool CallFormExpBudget(long orgId, DkuFrmPeriodType DkuFormsPT, List<BudgetForm> BudgetForms, ref List<BudgetForm> lst, ref string ExportPath, ref string CodRozMer, ref int PerType, ref DateTime PerDate, ref string UDK, ref string RAY, ref string RVDK, ref string KPKV, bool getByCardCode)
        {
            bool result = false;
            object osh = null;
            FormExpBudget f = new FormExpBudget();
            f.DkuFormsPT = DkuFormsPT;
            f.year = PerDate.Year.ToString();
            f.lstBF = BudgetForms;
            f.PerType = PerType;
            f.PerDate = PerDate;
            f.IdOrg = orgId;
            f._getDocsByCardCode = getByCardCode;
            try
            {
                // Lets pending window messages run before the wait screen appears.
                Application.DoEvents();
                // The returned handle is kept so the finally block can hide the same wait screen
                // even if ShowDialog throws.
                osh = Globals.MainWindow.ShowWaitScreen();

                // When other forms are open, the last one in OpenForms becomes the owner, so
                // CenterParent places the dialog over it.
                if (Application.OpenForms != null && Application.OpenForms.Count > 0)
                {
                    if (f.ShowDialog(Application.OpenForms[Application.OpenForms.Count - 1]) == DialogResult.OK)
                    {
                        // Results are read while the form object still exists, before Dispose
                        // below. selectedLstBF walks the grid rows at this moment.
                        lst = f.selectedLstBF;
                        ExportPath = f.catalogName;
                        CodRozMer = f.CodeRoz;
                        PerType = f.PerType;
                        PerDate = f.PerDate;
                        result = true;
                        UDK = f.utxtCodeRegionDKU.Text;
                        RAY = f.txtCodeDistrict.Text;
                        RVDK = f.utxtCodeDistrictDKU.Text;
                        KPKV = f.uteKPKV.Text;
                    }
                }
                else
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        lst = f.selectedLstBF;
                        ExportPath = f.catalogName;
                        CodRozMer = f.CodeRoz;
                        PerType = f.PerType;
                        PerDate = f.PerDate;
                        result = true;
                        UDK = f.utxtCodeRegionDKU.Text;
                        RAY = f.txtCodeDistrict.Text;
                        RVDK = f.utxtCodeDistrictDKU.Text;
                        KPKV = f.uteKPKV.Text;
                    }
                }
                // Disposal happens only on the normal path. An exception skips it, and the finally
                // block only hides the wait screen.
                f.Dispose();
                f = null;
                return result;
            }
            finally
            {
                if (osh != null)
                {
                    Globals.MainWindow.HideWait(osh);
                }
            }
        }

        /// <summary>
        /// Maps the checked form type to PerType and a month number, rebuilds PerDate, fetches the
        /// forms for that period and binds them to the grid. For example, the quarterly item (index
        /// 1) with the second quarter selected (SelectedIndex 1) gives month (1+1)*3 = 6, so
        /// PerDate is the first of June of the chosen year. The monthly item with SelectedIndex 2
        /// gives March. When no item is checked, PerType keeps its value and the month stays 1.
        /// </summary>
        private void FillGrid()
        {
            int period = 1;
            switch (uosFormType.CheckedIndex)
            {
                case 0:
                    PerType = 0;
                    period = ucePeriod.SelectedIndex + 1;
                    break;
                case 1:
                    PerType = 10;
                    period = (ucePeriod.SelectedIndex + 1) * 3;
                    break;
                case 2:
                    PerType = 30;
                    period = 12;
                    break;
                case 3:
                    PerType = 20;
                    period = 6;
                    break;
                case 4:
                    PerType = 25;
                    period = 9;
                    break;
            }
            // PerDate is rebuilt as the first day of the derived month. uceYear must hold a
            // numeric year, or Convert.ToInt32 throws.
            PerDate = new DateTime(Convert.ToInt32(uceYear.Text), period, 1);
            DataTable dtBF = null;

            // The list of charcodes sent to the server depends on the caller's period kind, not on
            // the radio item.
            List<string> charCodes = new List<string>();
            switch (DkuFormsPT)
            {
                // Quarter and Year mode asks only for the charcodes the caller passed in lstBF.
                case DkuFrmPeriodType.Quarter:
                case DkuFrmPeriodType.Year:
                    foreach (BudgetForm bf in lstBF)
                    {
                        charCodes.Add(bf.charcode);
                    }
                    dtBF = GetReps.GetDKUFormForExport(IdOrg, PerDate, PerType, charCodes, _getDocsByCardCode);
                    break;
                default:
                    // Any other mode, Month included, sends the fixed list from
                    // GetBudgetCharCodes.
                    charCodes = GetBudgetCharCodes();

                    dtBF = GetReps.GetBudgetFormForExport(IdOrg, PerDate, PerType, charCodes, _getDocsByCardCode);
                    break;
            }
            // A null result returns before rebinding, so the grid keeps whatever it showed before.
            if (dtBF == null) { return; }

            // Builds a new table on each call. CHK is an int column because selectedLstBF and
            // btnOk_Click cast the cell value to int and compare it with 1.
            DataTable dt = new DataTable();
            dt.Columns.Add("CHK", typeof(int));
            dt.Columns.Add("CHARCODE", typeof(string));
            dt.Columns.Add("NAME", typeof(string));
            if (_getDocsByCardCode)
            {
                dt.Columns.Add("CRTDATE", typeof(DateTime));
                dt.Columns.Add("MODDATE", typeof(DateTime));
                dt.Columns.Add("USRNAME", typeof(string));
                dt.Columns.Add("CARDCODE", typeof(long));
            }
            if (dtBF.Rows.Count > 0)
            {
                foreach (DataRow dr in dtBF.Rows)
                {
                    // Server rows whose charcode is missing from lstBF are dropped. Code and name
                    // shown come from the lstBF entry, and only the dates, author and CARDCODE
                    // come from the server row.
                    BudgetForm bfrm = FindByCharcode(dr["CHARCODE"].ToString());
                    if (bfrm != null)
                    {
                        DataRow ndr = dt.NewRow();
                        ndr.BeginEdit();
                        ndr["CHK"] = 0;
                        ndr["CHARCODE"] = bfrm.charcode;
                        ndr["NAME"] = bfrm.name;
                        if (_getDocsByCardCode)
                        {
                            ndr["CRTDATE"] = dr["CRTDATE"];
                            ndr["MODDATE"] = dr["MODDATE"];
                            ndr["USRNAME"] = dr["USRNAME"];
                            ndr["CARDCODE"] = dr["CARDCODE"];
                        }
                        ndr.EndEdit();
                        dt.Rows.Add(ndr);
                    }
                }
            }

            // Column settings follow the DataSource assignment because the band's columns are
            // built from the bound table. Each call rebinds and repeats them.
            UGrid.DataSource = dt;
            UGrid.DisplayLayout.Bands[0].Columns["NAME"].Header.Caption = "Найменування";
            UGrid.DisplayLayout.Bands[0].Columns["NAME"].CellActivation = Activation.NoEdit;
            UGrid.DisplayLayout.Bands[0].Columns["CHARCODE"].Header.Caption = "Код";
            UGrid.DisplayLayout.Bands[0].Columns["CHARCODE"].CellActivation = Activation.NoEdit;
            UGrid.DisplayLayout.Bands[0].Columns["CHK"].Header.Caption = string.Empty;
            // CHK is shown as a checkbox; it is the only column here left editable.
            UGrid.DisplayLayout.Bands[0].Columns["CHK"].Style = ColumnStyle.CheckBox;
            if (_getDocsByCardCode)
            {
                UGrid.DisplayLayout.Bands[0].Columns["CRTDATE"].Header.Caption = "Дата створення";
                UGrid.DisplayLayout.Bands[0].Columns["CRTDATE"].Format = "dd.MM.yyyy HH:mm";
                UGrid.DisplayLayout.Bands[0].Columns["CRTDATE"].CellActivation = Activation.NoEdit;
                UGrid.DisplayLayout.Bands[0].Columns["MODDATE"].Header.Caption = "Дата модифікації";
                UGrid.DisplayLayout.Bands[0].Columns["MODDATE"].Format = "dd.MM.yyyy HH:mm";
                UGrid.DisplayLayout.Bands[0].Columns["MODDATE"].CellActivation = Activation.NoEdit;
                UGrid.DisplayLayout.Bands[0].Columns["USRNAME"].Header.Caption = "Автор";
                UGrid.DisplayLayout.Bands[0].Columns["USRNAME"].CellActivation = Activation.NoEdit;
                // CARDCODE stays hidden but is still read by selectedLstBF.
                UGrid.DisplayLayout.Bands[0].Columns["CARDCODE"].Hidden = true;
            }
            UGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ExtendLastColumn;
        }

        /// <summary>
        /// Checks that at least one row is selected, validates codes depending on mode and selected
        /// forms, then lets the user pick a folder, creates a new numbered subfolder in it and
        /// closes the dialog with OK. Each failed check shows a message and returns with the dialog
        /// still open.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            bool CAPZ_fl = false;
            bool chk_fl = false;
            // chk_fl turns true on any checked row. CAPZ_fl turns true only when a checked row's
            // charcode is in the fixed set below.
            foreach (UltraGridRow ugr in UGrid.Rows)
            {
                if ((int)ugr.Cells["CHK"].Value == 1)
                {
                    chk_fl = true;
                    if (ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1S16"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1Z16"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1S18"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1Z18"

                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1S17"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1Z17"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1S19"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1Z19"

                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMS16"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMZ16"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMS18"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMZ18"

                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMS17"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMZ17"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMS19"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMZ19"

                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MM1Z09"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MM1Z10"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MM1Z11"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MM1Z12"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MM1Z13"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MM1S09"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MM1S10"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MM1S11"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MM1S12"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MM1S13"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MMZ09"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MMZ10"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MMZ11"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MMZ12"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MMZ13"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MMS09"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MMS10"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MMS11"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MMS12"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7MMS13"

                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1S15"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1Z15"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMS15"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMZ15"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1S22"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1Z22"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMS22"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMZ22"

                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMZ24"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMS24"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1Z24"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1S24"

                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMZ26"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KMS26"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1Z26"
                        || ugr.Cells["CHARCODE"].Value.ToString() == "F7KM1S26")
                    {
                        CAPZ_fl = true;
                    }
                }
                // Once both flags are set, no further row can change the outcome, so the scan
                // stops early.
                if (chk_fl && CAPZ_fl)
                    break;
            }

            if (chk_fl == true)
            {
                // The three extra DKU/district codes are required only in Month mode, and only
                // when one of the listed forms is checked.
                if (CAPZ_fl && DkuFormsPT == DkuFrmPeriodType.Month)
                {
                    if (!CheckAddParams())
                    {
                        return;
                    }
                }
                // In Month mode the code in txtCodeRoz must be digits and, given MaxLength 6,
                // exactly six characters. For example, "12345" passes the digit test and is then
                // rejected with KpolLessFive.
                if (DkuFormsPT == DkuFrmPeriodType.Month)
                {
                    if (string.IsNullOrEmpty(txtCodeRoz.Text) || !HasOnlyNumbers(txtCodeRoz.Text))
                    {
                        MsgBox.Show(Resource.NoKpol, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        txtCodeRoz.Focus();
                        return;
                    }
                    if (txtCodeRoz.Text.Length < 6)
                    {
                        MsgBox.Show(Resource.KpolLessFive, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        txtCodeRoz.Focus();
                        return;
                    }
                }

                // Hides the dialog so the folder browser is shown on its own, and DoEvents lets
                // the hide repaint first.
                this.Hide();
                Application.DoEvents();

                catalogName = string.Empty;
                string strpath = string.Empty;

                FolderBrowserDialog fbd = new FolderBrowserDialog();

                if (Application.OpenForms != null && Application.OpenForms.Count > 0)
                {
                    // The folder browser's owner is the first open form, while CallFormExpBudget
                    // uses the last one as the dialog's owner.
                    if (fbd.ShowDialog(Application.OpenForms[0]) == DialogResult.OK)
                    {
                        strpath = fbd.SelectedPath;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    if (fbd.ShowDialog() == DialogResult.OK)
                    {
                        strpath = fbd.SelectedPath;
                    }
                    else
                    {
                        return;
                    }
                }
                Application.DoEvents();

                // The folder is named BOX(n), with n the smallest free number from 1, and plain
                // BOX is never tried. If BOX(1) and BOX(2) already exist in the chosen path, the
                // loop stops at BOX(3).
                string fileName = "BOX";
                catalogName = strpath;
                if (!string.IsNullOrEmpty(catalogName))
                {
                    if (Directory.Exists(catalogName))
                    {
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            for (int i = 1; i < 10000; i++)
                            {
                                catalogName = Path.Combine(strpath, fileName + "(" + i.ToString() + ")");
                                if (!Directory.Exists(catalogName.ToString()))
                                {
                                    break;
                                }
                            }
                        }
                        // After the loop, catalogName holds the BOX(n) path chosen above, and
                        // CreateDirectory makes it on disk.
                        if (!string.IsNullOrEmpty(catalogName))
                            Directory.CreateDirectory(catalogName);
                    }
                    else
                    {
                        // The picked path no longer exists, so no folder is created and the dialog
                        // result stays unset.
                        MsgBox.Show(Resource.DirNoExists, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }
                }
                else
                {
                    MsgBox.Show(Resource.SelectDir, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // Setting DialogResult on the modal form ends ShowDialog with OK, which makes
                // CallFormExpBudget copy the results out.
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                // Nothing is checked in the grid, so there is nothing to export.
                MsgBox.Show(Resource.NoDataExp, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
        }

        /// <summary>
        /// Checks the region DKU code, the district code and the district DKU code in that order.
        /// Each must be non-empty and numeric. Only the first failing field gets a message and
        /// focus, because every later check is guarded by res.
        /// </summary>
        private bool CheckAddParams()
        {
            bool res = true;

            if (res)
                if (!HasOnlyNumbers(utxtCodeRegionDKU.Text) || string.IsNullOrEmpty(utxtCodeRegionDKU.Text))
                {
                    MsgBox.Show(Resource.WrongCode, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    utxtCodeRegionDKU.Focus();
                    res = false;
                }
            if (res)
                if (!HasOnlyNumbers(txtCodeDistrict.Text) || string.IsNullOrEmpty(txtCodeDistrict.Text))
                {
                    MsgBox.Show(Resource.WrongCode, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    txtCodeDistrict.Focus();
                    res = false;
                }
            if (res)
                if (!HasOnlyNumbers(utxtCodeDistrictDKU.Text) || string.IsNullOrEmpty(utxtCodeDistrictDKU.Text))
                {
                    MsgBox.Show(Resource.WrongCode, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    utxtCodeDistrictDKU.Focus();
                    res = false;
                }
            return res;
        }

        /// <summary>
        /// Returns true for the empty string, so callers test emptiness separately. Char.IsNumber
        /// accepts any Unicode numeric character, not only 0 to 9, unlike the char.IsDigit test in
        /// the KeyPress handler.
        /// </summary>
        private bool HasOnlyNumbers(string str)
        {
            string s = str;
            for (int i = 0; i < s.Length; i++)
            {
                if (!Char.IsNumber(s[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Catches non-digit text that arrives without key presses, such as a paste. It only warns
        /// and refocuses, and the text stays as entered.
        /// </summary>
        private void txtCodeRoz_TextChanged(object sender, EventArgs e)
        {
            UltraTextEditor control = sender as UltraTextEditor;
            if (control != null && !string.IsNullOrEmpty(control.Text) && !HasOnlyNumbers(control.Text))
            {
                MsgBox.Show(Resource.NeedInt, MessageBoxButtons.OK, MessageBoxIcon.Information);
                control.Focus();
            }
        }

        /// <summary>
        /// Rejects any typed character that is neither a digit nor a control key such as Backspace.
        /// Setting Handled keeps the character out of the box.
        /// </summary>
        private void txtCodeRoz_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != (char)8 && !char.IsControl(e.KeyChar))
            {
                MsgBox.Show(Resource.NeedInt, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                (sender as Control).Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Seeds the controls from the fields CallFormExpBudget set, then loads the grid once.
        /// </summary>
        private void FormExpBudget_Load(object sender, EventArgs e)
        {
            if (DkuFormsPT != DkuFrmPeriodType.Month)
            {
                txtCodeRoz.Enabled = false;
                utxtCodeRegionDKU.Enabled = false;
                txtCodeDistrict.Enabled = false;
                utxtCodeDistrictDKU.Enabled = false;
                uosFormType.Enabled = false;
            }
            // The combo handlers are detached so the programmatic changes below do not call
            // FillGrid before the year list and period text are set.
            ucePeriod.ValueChanged -= ucePeriod_ValueChanged;
            uceYear.ValueChanged -= uceYear_ValueChanged;
            // Checking a radio item raises uosFormType_ValueChanged, which fills the period combo
            // with periods of that type. A PerType with no case leaves the combo empty.
            switch ((EPeriodType)PerType)
            {
                case EPeriodType.Month:
                    uosFormType.CheckedIndex = 0;
                    break;
                case EPeriodType.Quarter:
                    uosFormType.CheckedIndex = 1;
                    break;
                case EPeriodType.Year:
                    uosFormType.CheckedIndex = 2;
                    break;
                case EPeriodType.HalfYear:
                    uosFormType.CheckedIndex = 3;
                    break;
                case EPeriodType.NineMonth:
                    uosFormType.CheckedIndex = 4;
                    break;
            }
            // Reads the organisation's BROSPNUM field as the first item of the returned array. It
            // prefills txtCodeRoz only when the value is not DBNull and fits the box's
            // six-character limit.
            var brospnum = ((object[])GetOrg.GetOrgFieldsByCode(IdOrg, new string[] { "BROSPNUM" }))[0];
            if (brospnum != DBNull.Value && brospnum.ToString().Length <= 6)
            {
                txtCodeRoz.Text = brospnum.ToString();
            }
            DateTime orgDataBeg = GetOrg.GetOrgDateBeg(IdOrg);
            FillYears(orgDataBeg);
            // For Quarter and Year mode, PerDate is replaced using GetLastPeriod with 10 and 30,
            // the same PerType values FillGrid assigns to the quarterly and yearly items.
            switch (DkuFormsPT)
            {
                case DkuFrmPeriodType.Quarter:
                    PerDate = PeriodInfo.GetLastPeriod(PerDate, 10);
                    break;
                case DkuFrmPeriodType.Year:
                    PerDate = PeriodInfo.GetLastPeriod(PerDate, 30);
                    break;
            }
            // Selects the period entry matching PerDate and PerType in the combo that the radio
            // change just filled.
            ucePeriod.Text = PeriodInfo.GetPeriodAnsiName(PerDate, (EPeriodType)PerType);
            // Handlers are reattached only after seeding, so the single FillGrid call below is the
            // first grid load.
            ucePeriod.ValueChanged += ucePeriod_ValueChanged;
            uceYear.ValueChanged += uceYear_ValueChanged;
            FillGrid();
        }

        /// <summary>
        /// Lists years from one before the organisation's start year to one after the current year.
        /// A start year Y and a current year N give Y-1 through N+1, that is N-Y+3 entries, and
        /// three entries when Y equals N.
        /// </summary>
        private void FillYears(DateTime orgDataBeg)
        {
            uceYear.Items.Clear();
            for (int i = orgDataBeg.Year - 1; i <= DateTime.Now.Year + 1; i++)
            {
                uceYear.Items.Add(i);
            }
            // The caller's year is selected when given; otherwise uceYear keeps no preset text.
            if (!string.IsNullOrEmpty(year))
            {
                uceYear.Text = year;
            }
        }

        /// <summary>
        /// Refills the period combo with periods of the kind for the checked item, using the same
        /// index order as FillGrid and Load. An index outside 0 to 4 changes nothing.
        /// </summary>
        private void uosFormType_ValueChanged(object sender, EventArgs e)
        {
            switch (uosFormType.CheckedIndex)
            {
                default:
                    break;
                case 0:
                    FillPeriod(EPeriodType.Month);
                    break;
                case 1:
                    FillPeriod(EPeriodType.Quarter);
                    break;
                case 2:
                    FillPeriod(EPeriodType.Year);
                    break;
                case 3:
                    FillPeriod(EPeriodType.HalfYear);
                    break;
                case 4:
                    FillPeriod(EPeriodType.NineMonth);
                    break;
            }
        }

        /// <summary>
        /// Keeps only the periods from GetReps.GetPeriodList(false) whose PerType equals dpt, then
        /// selects the first by its text.
        /// </summary>
        private void FillPeriod(EPeriodType dpt)
        {
            ucePeriod.Items.Clear();
            foreach (PeriodInfo pi in GetReps.GetPeriodList(false))
            {
                if (pi.PerType == dpt)
                {
                    ucePeriod.Items.Add(pi);
                }
            }
            ucePeriod.Text = ucePeriod.Items[0].ToString();
        }

        private void uceYear_ValueChanged(object sender, EventArgs e)
        {
            // A new year means a new PerDate and a new query, so the grid is rebuilt.
            FillGrid();
        }

        private void ucePeriod_ValueChanged(object sender, EventArgs e)
        {
            // With the handler attached, a period change from the user or from FillPeriod rebuilds
            // the grid.
            FillGrid();
        }

        /// <summary>
        /// поиск чаркода а списке доступных форм бюджетных учреждений
        /// </summary>
        /// <param name="charcode"></param>
        /// <returns></returns>
        private BudgetForm FindByCharcode(string charcode)
        {
            // Linear scan that returns the first entry with an exactly equal charcode, comparing
            // case and characters.
            foreach (BudgetForm bf in lstBF)
            {
                if (bf.charcode == charcode)
                { return bf; }
            }
            return null;
        }

        /// <summary>
        /// Returns the fixed charcode filter used for every mode other than Quarter and Year. A new
        /// list is built on each call, so FillGrid can hold it without affecting later calls.
        /// </summary>
        private List<string> GetBudgetCharCodes()
        {
            List<string> charCodes = new List<string> {"F7MDZ08","F7MDS08","F7MD1Z08","F7MD1S08","F7KDZ15","F7KDS15","F7KD1Z15",
                                                            "F7KD1S15","F7MMZ08","F7MMS08","F7MM1Z08","F7MM1S08","F7KMZ15","F7KMS15","F7KM1Z15",
                                                            "F7KM1S15","F7KDZ16","F7KMZ16","F7KDS16","F7KMS16","F7KD1Z16","F7KM1Z16","F7KD1S16",
                                                            "F7KM1S16","F7MDZ09","F7MDZ10","F7MDZ11","F7MDZ12","F7MDS09","F7MDS10","F7MDS11",
                                                            "F7MDS12","F7MD1Z09","F7MD1Z10","F7MD1Z11","F7MD1Z12","F7MD1S09","F7MD1S10","F7MD1S11",
                                                            "F7MD1S12","F7MMZ09","F7MMZ10","F7MMZ11","F7MMZ12","F7MMS09","F7MMS10","F7MMS11",
                                                            "F7MMS12","F7MM1Z09","F7MM1Z10","F7MM1Z11","F7MM1Z12","F7MM1S09","F7MM1S10","F7MM1S11",
                                                            "F7MM1S12","F7KDZ17","F7KDS17","F7KD1Z17","F7KD1S17","F7KMZ17",
                                                            "F7KMS17","F7KM1Z17","F7KM1S17","F7KDZ19","F7KDS19","F7KD1Z19",
                                                            "F7KD1S19","F7KMZ19","F7KMS19","F7KM1Z19","F7KM1S19","F7KDZ20",
                                                            "F7KDS20","F7KD1Z20","F7KD1S20","F7KMZ20","F7KMS20","F7KM1Z20",
                                                            "F7KM1S20","F7KD1S22","F7KD1Z22","F7KM1S22","F7KM1Z22","F7KDS22",
                                                            "F7KDZ22","F7KMS22","F7KMZ22","F7KDB22","F7KMB22","F7KDZ22","F7KDS22","F7KD1Z22","F7KD1S22","F7KMZ22","F7KMS22",
                                                            "F7KM1Z22","F7KM1S22","F7KDZ24","F7KDS24","F7KD1Z24","F7KD1S24","F7KMZ24","F7KMS24","F7KM1Z24",
                                                            "F7KM1S24","F7KDZ25","F7KDS25","F7KD1Z25","F7KD1S25","F7KMZ25","F7KMS25","F7KM1Z25","F7KM1S25",
                                                            "F7KDZ26","F7KDS26","F7KD1Z26","F7KD1S26","F7KMZ26","F7KMS26","F7KM1Z26","F7KM1S26",
                                                            "F7KDZ27","F7KDS27","F7KD1Z27","F7KD1S27","F7KMZ27","F7KMS27","F7KM1Z27","F7KM1S27",
                                                            "F7KDZ28","F7KDS28","F7KD1Z28","F7KD1S28","F7KMZ28","F7KMS28","F7KM1Z28","F7KM1S28",
                                                            "F7KDZ29","F7KDS29","F7KD1Z29","F7KD1S29","F7KD1Z31","F7KD1S31","F7KMZ29","F7KMS29","F7KM1Z29","F7KM1S29",
                                                            "F7KM1Z31","F7KM1S31","F7KDZ31","F7KDS31","F7KD1Z32","F7KD1S32","F7KMZ31","F7KMS31","F7KM1Z32","F7KM1S32",
                                                            "F7MDZ13","F7MDS13","F7MD1Z13","F7MD1S13","F7MMZ13","F7MMS13","F7MM1Z13","F7MM1S13",
                                                            "F7MDZ14","F7MDS14","F7MD1Z14","F7MD1S14","F7MMZ14","F7MMS14","F7MM1Z14","F7MM1S14",
                                                            "F7MD1Z15","F7MD1S15","F7MM1Z15","F7MM1S15",
                                                        };
            // Терцентры ТМО
            charCodes.AddRange(new string[] {"KM2KD033","KM2KM033","KM41KD33","KM41KM33","KM42KD33","KM42KM33","KM43KD33","KM43KM33","KM44KD33","KM7D1S33","KM7D1Z33","KMD18012","KMFINB01","KMFINR01",
                "FINB0001","VFINB001","FSFINB01","FINR0001","VFINR001","FSFINR01",});
            // Further code groups are appended after the base list. The whole list is passed as it
            // stands to GetBudgetFormForExport as its filter.
            charCodes.AddRange(new string[] { "F7MDZ16", "F7MDS16", "F7MD1Z16", "F7MD1S16", "F7MMZ16", "F7MMS16", "F7MM1Z16", "F7MM1S16", });
            charCodes.AddRange(new string[] { "F7KDZ36", "F7KDS36", "F7KD1Z36", "F7KD1S36", "F7KMZ36", "F7KMS36", "F7KM1Z36", "F7KM1S36", });
            charCodes.AddRange(new string[] { "FS7D1Z16", "FS7MDS16", "FS7MDZ16", "F7MDZ18", "F7MDS18", "F7MD1Z18", "F7MD1S18", "F7MMZ18", "F7MMS18", "F7MM1Z18", "F7MM1S18", });
            charCodes.AddRange(new string[] { "FS7D1Z18", "FS7MDS18", "FS7MDZ18", });
            charCodes.AddRange(new string[] { "KMR43D36", "KMR43M36", "KMR44D36", "KMR7DS36", "KMR7DZ36", "KMR7MS36", "KMR7MZ36", });
            charCodes.AddRange(new string[] { "F7KD1Z37", "V7KD1Z37", "FS7D1Z37", "F7KD1S37", "V7KD1S37", "F7KM1Z37", "F7KM1S37", "F7KDZ37", "V7KDZ037", "FS7KDZ37", "F7KDS37", "V7KDS037", "FS7KDS37", "F7KMZ37", "F7KMS37", });
            charCodes.AddRange(new string[] { "F7MDZ19", "F7MDS19", "F7MD1Z19", "F7MD1S19", "F7MMZ19", "F7MMS19", "F7MM1Z19", "F7MM1S19", "FS7D1Z19", "FS7MDS19", "FS7MDZ19", });
            charCodes.AddRange(new string[] { "KM2KD037", "KM2KM037", "KM41KD37", "KM41KM37", "KM42KD37", "KM42KM37", "KM43KD37", "KM43KM37", "KM44KD37", "KM7D1S37", "KM7D1Z37", "KMD27019", "KMFINB02", "KMFINR02", });
            charCodes.AddRange(new string[] { "F7MDZ20", "F7MDS20", "F7MD1Z20", "F7MD1S20", "F7MMZ20", "F7MMS20", "F7MM1Z20", "F7MM1S20", "FS7D1Z20", "FS7MDS20", "FS7MDZ20", });
            charCodes.AddRange(new string[] { "F7KDZ39", "F7KDS39", "F7KD1Z39", "F7KD1S39", "F7KMZ39", "F7KMS39", "F7KM1Z39", "F7KM1S39", "KM7D1S36", "KM7D1Z36", "KM7M1S36", "KM7M1Z36", "KMD28017", "KMR2KD36", "KMR2KM36", "KMR41D36", "KMR41M36", "KMR42D36", "KMR42M36", "KMFV0002", "KMFV0003", "KMFB0002", "KMFB0003", "KMFG0002", "KMFG0003", "KMFP0002", "KMFP0003", "KMFR0002", "KMFR0003", });
            charCodes.AddRange(new string[] { "F7MDZ22", "F7MDS22", "F7MD1Z22", "F7MD1S22", "F7MMZ22", "F7MMS22", "F7MM1Z22", "F7MM1S22", "FS7D1Z22", "FS7MDS22", "FS7MDZ22", });
            charCodes.AddRange(new string[] { "F7MDZ23", "F7MDS23", "F7MD1Z23", "F7MD1S23", "F7MMZ23", "F7MMS23", "F7MM1Z23", "F7MM1S23", "FS7D1Z23", "FS7MDS23", "FS7MDZ23", });
            charCodes.AddRange(new string[] { "F7MDZ24", "F7MDS24", "F7MD1Z24", "F7MD1S24", "F7MMZ24", "F7MMS24", "F7MM1Z24", "F7MM1S24", "FS7D1Z24", "FS7MDS24", "FS7MDZ24", });
            charCodes.AddRange(new string[] { "F7MDS25", "F7MDZ25", "F7MMS25", "F7MMZ25", "F7MD1S25", "F7MD1Z25", "F7MM1S25", "F7MM1Z25", });
            charCodes.AddRange(new string[] { "F7MDS26", "F7MDZ26", "F7MMS26", "F7MMZ26", "F7MD1S26", "F7MD1Z26", "F7MM1S26", "F7MM1Z26", });
            charCodes.AddRange(new string[] { "F7KD1Z33", "V7KD1Z33", "FS7D1Z33", "F7KD1S33", "V7KD1S33", "F7KM1Z33", "F7KM1S33", "F7KDZ33", "V7KDZ033", "FS7KDZ40", "F7KDS33", "V7KDS033", "FS7KDS33", "F7KMZ33", "F7KMS33", });
            charCodes.AddRange(new string[] { "F7KD1Z41", "F7KD1S41", "F7KM1Z41", "F7KM1S41", "F7KDZ41", "F7KDS41", "F7KMZ41", "F7KMS41", });
            charCodes.AddRange(new string[] { "F7KDZ42", "F7KDS42", "F7KD1Z42", "F7KD1S42", "F7KMZ42", "F7KMS42", "F7KM1Z42", "F7KM1S42", });
            charCodes.AddRange(new string[] { "F7KD1Z43", "F7KD1S43", "F7KM1Z43", "F7KM1S43", "F7KDZ43", "F7KDS43", "F7KMZ43", "F7KMS43", });
            charCodes.AddRange(new string[] { "F7KDZ44", "F7KDS44", "F7KD1Z44", "F7KD1S44", "F7KMZ44", "F7KMS44", "F7KM1Z44", "F7KM1S44", });
            charCodes.AddRange(new string[] { "F7KDZ46", "F7KDS46", "F7KD1Z46", "F7KD1S46", "F7KMZ46", "F7KMS46", "F7KM1Z46", "F7KM1S46", });
            charCodes.AddRange(new string[] { "F7KDZ49", "F7KDS49", "F7KD1Z49", "F7KD1S49", "F7KMZ49", "F7KMS49", "F7KM1Z49", "F7KM1S49", });
            charCodes.AddRange(new string[] { "F_7KDZ49", "F_7KDS49", "F7KD1Z49", "F7KD1S49", "F_7KMZ49", "F_7KMS49", "F7KM1Z49", "F7KM1S49", });
            charCodes.AddRange(new string[] { "F7KD1S45", "F7KDZ45", "F7KDS45", "F7KD1Z45", "F7KM1S45", "F7KM1Z45", "F7KMS45", "F7KMZ45", });
            charCodes.AddRange(new string[] { "F7KD1S48", "F7KDZ48", "F7KDS48", "F7KD1Z48", "F7KM1S48", "F7KM1Z48", "F7KMS48", "F7KMZ48", });
            charCodes.AddRange(new string[] { "F7KD1S48", "F_7KDZ48", "F_7KDS48", "F7KD1Z48", "F7KM1S48", "F7KM1Z48", "F_7KMS48", "F_7KMZ48", });
            // Entries that appear more than once stay in the list as they are.
            return charCodes;
        }
    }//end class

}//end namespace
