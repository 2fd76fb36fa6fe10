/*
 * Shows a modal dialog where the user picks where a document goes: under one of the parent forms
 * as a new packet, or into an existing packet of the same form, period and organisation. The
 * static CallFormPacketsList first asks the server for existing packets and for the form's packet
 * info. It answers without any UI when there is nothing to choose or when the form info is
 * missing. Otherwise it fills a form instance with its arguments and shows it. On Load the dialog
 * labels the document, period and inspection code, binds the table and preselects the row for the
 * given inspection; switching the option set reloads the table through RefreshGrid, and after OK
 * the selection is read from the active row according to the checked option.
 */
namespace ZvitClientInterface
{
    using Client;
    using Common.UI;
    using DevExpress.XtraEditors;
    using Infragistics.Win;
    using Infragistics.Win.Misc;
    using Infragistics.Win.UltraWinEditors;
    using Infragistics.Win.UltraWinGrid;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using ZvitInterface;
    using Appearance = Infragistics.Win.Appearance;

    /// <summary>
    /// CallFormPacketsList fills the private fields below before showing the dialog, and
    /// FormPacketsList_Load reads them, so an instance built any other way starts with zero codes
    /// and a null table.
    /// </summary>
    public class FormPacketsList : FormZBase
    {
        private IContainer components;
        /// <summary>
        /// Parent form code returned when no row with a FORM value is chosen under option 0, and
        /// always under option 1.
        /// </summary>
        private long FormCodeMain;
        /// <summary>
        /// Selects only the heading text set in FormPacketsList_Load.
        /// </summary>
        private DocPacketOperType _mode;
        private UltraPanel ultraPanel1;
        private SimpleButton btnOK;
        private SimpleButton btnCancel;
        private UltraLabel lblChildDoc;
        private UltraPanel ultraPanel3;
        private UltraGroupBox ultraGroupBox1;
        private UltraOptionSet uosPackType;
        private UltraGrid ugPackets;
        private long CardCode;
        private long FormCode;
        private long IDOrg;
        private DateTime PerDate;
        private EPeriodType PerType;
        /// <summary>
        /// Table currently bound to the grid; RefreshGrid replaces it each time the option changes.
        /// </summary>
        private DataTable dt;
        private UltraPanel ultraPanel2;
        /// <summary>
        /// Passed to the server query for existing packets each time they are reloaded.
        /// </summary>
        private DocMoveType MoveType;
        private UltraPanel ultraPanel4;
        private UltraLabel lblDocName;
        private UltraPanel ultraPanel5;
        private UltraLabel lblPeriodName;
        private UltraLabel ultraLabel3;
        private UltraLabel lblInspNum;
        /// <summary>
        /// Inspection code used both to preselect a row and to bold matching rows; compared
        /// case-insensitively against trimmed NOTES values.
        /// </summary>
        private string dpaInsp;
        /// <summary>
        /// Passed to the server query for the parent-forms list.
        /// </summary>
        private SubSystems subSys;
        private UltraLabel lblInspNumVal;
        /// <summary>
        /// Hidden unless the caller asks for it; its checked state is returned through useToAll
        /// after OK.
        /// </summary>
        private UltraCheckEditor uceUseToAll;

        public FormPacketsList()
        {
            this.InitializeComponent();
            // Outside interactive mode the cancel button gets the shared button style.
            if (Globals.InteropMode != PrgInteropMode.Interactive)
            {
                CustomControls.SetButtonsStyle(new SimpleButton[] { btnCancel });
            }
        }

        /// <summary>
        /// Wrapper for callers that need no "apply to all" handling. Both outputs start at 0,
        /// useToAll starts false and the checkbox stays hidden, so the dialog opens unless an early
        /// branch returns first.
        /// </summary>
        public static bool CallFormPacketsList(long FormCode, long CardCode, long IDOrg, DateTime PerDate, EPeriodType PerType, out long CardCodeParent, out long FormCodeParent, ZvitInterface.DocMoveType movetype = ZvitInterface.DocMoveType.None, DocPacketOperType mode = DocPacketOperType.None, string dpaInsp = null, bool isBackground = false, ZvitInterface.SubSystems subSys = ZvitInterface.SubSystems.NONE)
        {
            CardCodeParent = FormCodeParent = 0;
            bool useToAll = false;
            return CallFormPacketsList(FormCode, CardCode, IDOrg, PerDate, PerType, ref CardCodeParent, ref FormCodeParent, ref useToAll, false, movetype, mode, dpaInsp, isBackground, subSys);
        }

        /// <summary>
        /// Returns true when a choice was made or none is needed. Returns false when the form info
        /// is missing, when isBackground is set and a choice would be needed, or when the dialog is
        /// cancelled. In those false cases the ref values keep what the caller passed.
        /// </summary>
        public static bool CallFormPacketsList(long FormCode, long CardCode, long IDOrg, DateTime PerDate, EPeriodType PerType, ref long CardCodeParent, ref long FormCodeParent, ref bool useToAll, bool showUseToAll, ZvitInterface.DocMoveType movetype = ZvitInterface.DocMoveType.None, DocPacketOperType mode = DocPacketOperType.None, string dpaInsp = null, bool isBackground = false, ZvitInterface.SubSystems subSys = ZvitInterface.SubSystems.NONE)
        {
            bool isOK = false;
            // Existing packets of this form for the period and organisation. Here they only decide
            // whether a choice exists, because the table shown first is replaced below.
            DataTable dt = ObjHelper.GetReps.GetAllPacketsByPeriod(FormCode, PerDate, PerType, IDOrg, movetype, 0L);

            var formInfo = ObjHelper.GetReps.GetPacketDPAFormList(FormCode, PerDate, 0, false, false, subSys);
            // With no packets for the period and no parent-forms table, there is nothing to
            // choose, so the method returns true without UI. The card is 0 and the form is
            // MainForm, or 0 when formInfo is null. A null packets table takes this branch only
            // when form info came back.
            if ((dt == null ? formInfo != null : dt.Rows.Count == 0) && (formInfo == null || formInfo.ParentFormsTable == null))
            {
                isOK = true;
                CardCodeParent = 0;
                FormCodeParent = formInfo == null ? 0 : formInfo.MainForm;
                return isOK;
            }
            else if (formInfo == null)
            {
                // This point is reached with no form info while packets exist, or with neither
                // table nor info. The form is reported as no longer valid: the warning joins its
                // CHARCODE, name and DATEEND from the form record. Background calls skip the
                // message but still return false.
                if (!isBackground)
                {
                    StringBuilder sb = new StringBuilder();
                    using (DataTable dt1 = ObjHelper.GetReps.GetFormByCODE(Convert.ToInt32(FormCode)))
                    {
                        if (dt1 != null && dt1.Rows.Count > 0)
                        {
                            if (dt1.Rows[0]["CHARCODE"] != null && dt1.Rows[0]["CHARCODE"] != DBNull.Value)
                            {
                                sb.Append(dt1.Rows[0]["CHARCODE"].ToString());
                                sb.Append("   ");
                            }
                            string formName = string.Empty;
                            if (dt1.Rows[0]["NAME"] != null && dt1.Rows[0]["NAME"] != DBNull.Value)
                            {
                                formName = dt1.Rows[0]["NAME"].ToString();
                            }
                            sb.Append(formName);
                            sb.Append(" втратив чинність ");
                            if (dt1.Rows[0]["DATEEND"] != null && dt1.Rows[0]["DATEEND"] != DBNull.Value)
                            {
                                sb.Append(Convert.ToDateTime(dt1.Rows[0]["DATEEND"]).ToString("dd.MM.yyyy"));
                            }
                        }
                    }

                    MsgBox.Show(sb.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return isOK;

            }
            else
            {
                // The dialog opens with option 0 checked, so its first table is the parent-forms
                // list rather than the packets loaded above. Option 1 loads the packets again in
                // RefreshGrid.
                if (formInfo.ParentFormsTable != null)
                {
                    dt = formInfo.ParentFormsTable;
                }
                else
                {
                    dt.Rows.Clear();
                }
            }

            // A background call cannot show a dialog, so any case that needs a choice counts as a
            // failure.
            if (isBackground)
            {
                return false;
            }

            // A lambda cannot capture ref parameters, so the values travel through locals and are
            // written back after RunInMainThread.
            long lcCardCodeParent = CardCodeParent;
            long lcFormCodeParent = FormCodeParent;
            bool lcUseToAll = useToAll;

            Utils.RunInMainThread(() =>
            {
                using (var frm = new FormPacketsList())
                {
                    frm._mode = mode;
                    frm.CardCode = CardCode;
                    frm.FormCode = FormCode;
                    frm.FormCodeMain = formInfo.MainForm;
                    frm.IDOrg = IDOrg;
                    frm.PerDate = PerDate;
                    frm.PerType = PerType;
                    frm.dt = dt;
                    frm.MoveType = movetype;
                    frm.dpaInsp = dpaInsp;
                    frm.uceUseToAll.Visible = showUseToAll;
                    frm.subSys = subSys;
                    // When useToAll comes in already true, the earlier choice stands: isOK becomes
                    // true without showing the dialog and the ref values stay as passed. A choice
                    // made once can thus be reused for later documents.
                    if (lcUseToAll) //  знаю, не изящно, но проще так
                    {
                        isOK = true;
                        return;
                    }



                    // Only OK copies the selection back; cancelling leaves isOK false and the
                    // outputs unchanged.
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        isOK = true;
                        lcCardCodeParent = frm.GetSelectedCardCode();
                        lcFormCodeParent = frm.GetSelectedParentFormCode();
                        lcUseToAll = frm.uceUseToAll.Checked;
                    }
                }
            });

            CardCodeParent = lcCardCodeParent;
            FormCodeParent = lcFormCodeParent;
            useToAll = lcUseToAll;

            return isOK;
        }
        /// <summary>
        /// Under option 0, returns the FORM of the active row, otherwise FormCodeMain. Example:
        /// option 0 with an active row whose FORM is 5 gives 5, while option 1 gives FormCodeMain
        /// whatever row is active.
        /// </summary>
        private long GetSelectedParentFormCode()
        {
            long formCode = FormCodeMain;
            if (uosPackType.CheckedItem.DataValue != null && Convert.ToInt32(uosPackType.CheckedItem.DataValue) == 0 && ugPackets.ActiveRow != null &&
                ugPackets.ActiveRow.Cells["FORM"].Value != null && ugPackets.ActiveRow.Cells["FORM"].Value != DBNull.Value)
            {
                formCode = Convert.ToInt32(ugPackets.ActiveRow.Cells["FORM"].Value);
            }
            return formCode;
        }

        /// <summary>
        /// Under option 1, returns the CODE of the active row as the card. Option 0, no active row
        /// or an empty CODE all give 0.
        /// </summary>
        private long GetSelectedCardCode()
        {
            long cardCode = 0;
            if (uosPackType.CheckedItem.DataValue != null && Convert.ToInt32(uosPackType.CheckedItem.DataValue) == 1 && ugPackets.ActiveRow != null &&
                ugPackets.ActiveRow.Cells["CODE"].Value != null && ugPackets.ActiveRow.Cells["CODE"].Value != DBNull.Value)
            {
                cardCode = Convert.ToInt32(ugPackets.ActiveRow.Cells["CODE"].Value);
            }
            return cardCode;
        }

        /// <summary>
        /// Fills the header labels from the form record and, when a card is given, from that card.
        /// Then it binds and formats the grid, preselects a row, sets the heading and enables the
        /// controls for the checked option.
        /// </summary>
        private void FormPacketsList_Load(object sender, EventArgs e)
        {
            string inspCode = string.Empty;
            StringBuilder sb = new StringBuilder();
            using (DataTable dt1 = ObjHelper.GetReps.GetFormByCODE(Convert.ToInt32(FormCode)))
            {

                if (dt1 != null && dt1.Rows.Count > 0)
                {
                    if (dt1.Rows[0]["CHARCODE"] != null && dt1.Rows[0]["CHARCODE"] != DBNull.Value)
                    {
                        sb.Append(dt1.Rows[0]["CHARCODE"].ToString());
                        sb.Append("   ");
                    }
                    string formName = string.Empty;

                    // A positive CardCode means an existing card. Its DOCNAME replaces the form
                    // name in the label, and its NOTES become the inspection code shown above the
                    // grid.
                    if (this.CardCode > 0)
                    {
                        var cardTable = ObjHelper.GetReps.GetCardByCardId(CardCode, false);

                        if (cardTable.Count > 0)
                        {
                            var row = cardTable.Rows[0] as ZvitData.RepDS.CARDFULLRow;
                            if (row != null)
                            {
                                if (row["DOCNAME"] != DBNull.Value)
                                {
                                    formName = row.DOCNAME;
                                }
                                if (row["NOTES"] != DBNull.Value)
                                {
                                    inspCode = row.NOTES;
                                }

                            }
                        }
                    }

                    // Falls back to the form's NAME when there is no card or the card has no
                    // DOCNAME.
                    if (string.IsNullOrEmpty(formName) && dt1.Rows[0]["NAME"] != null && dt1.Rows[0]["NAME"] != DBNull.Value)
                    {
                        formName = dt1.Rows[0]["NAME"].ToString();
                    }
                    sb.Append(formName);
                }
            }

            lblChildDoc.Text = sb.ToString();
            lblPeriodName.Text = PeriodInfo.GetPeriodAnsiName(PerDate, PerType, true);
            lblInspNumVal.Text = inspCode;
            // Both inspection labels hide together when the card gave no code.
            lblInspNum.Visible = lblInspNumVal.Visible = !string.IsNullOrEmpty(inspCode);

            // Binding must come first so that FormatGrid and SetActiveRow see this table's columns
            // and rows.
            ugPackets.DataSource = dt;
            FormatGrid();
            SetActiveRow();

            // The None mode and any unlisted value keep the designer text.
            switch (_mode)
            {
                case DocPacketOperType.Import:
                    lblDocName.Text = EnumResource.DocImp;
                    break;
                case DocPacketOperType.Create:
                    lblDocName.Text = EnumResource.DocCreate;
                    break;
                case DocPacketOperType.Move:
                    lblDocName.Text = EnumResource.DocMove;
                    break;
                case DocPacketOperType.Copy:
                    lblDocName.Text = EnumResource.DocCopy;
                    break;
                case DocPacketOperType.RestoreFromTrash:
                    lblDocName.Text = EnumResource.DocRestore;
                    break;
                case DocPacketOperType.None:
                default:
                    break;
            }
            ModifyGridState();
        }

        /// <summary>
        /// Runs after every rebind, so both the packets table and the parent-forms table are
        /// expected to carry these columns. Rows sort by NOTES ascending, then MODDATE descending,
        /// so the newest packet of each inspection comes first.
        /// </summary>
        private void FormatGrid()
        {
            ugPackets.DisplayLayout.Bands[0].Columns["CODE"].Hidden = true;
            ugPackets.DisplayLayout.Bands[0].Columns["FORM"].Hidden = true;
            ugPackets.DisplayLayout.Bands[0].Columns["PERDATE"].Hidden = true;
            ugPackets.DisplayLayout.Bands[0].Columns["PERTYPE"].Hidden = true;
            ugPackets.DisplayLayout.Bands[0].Columns["STATUS"].Hidden = true;
            ugPackets.DisplayLayout.Bands[0].Columns["CONSOLED"].Hidden = true;

            ugPackets.DisplayLayout.Bands[0].Columns["MODDATE"].Header.Caption = "Дата модифікації";
            ugPackets.DisplayLayout.Bands[0].Columns["MODDATE"].Format = "dd.MM.yyyy HH:mm";
            ugPackets.DisplayLayout.Bands[0].Columns["MODDATE"].Width = 130;
            ugPackets.DisplayLayout.Bands[0].Columns["MODDATE"].Header.VisiblePosition = 0;

            ugPackets.DisplayLayout.Bands[0].Columns["NOTES"].Header.Caption = "Код інспекції";
            ugPackets.DisplayLayout.Bands[0].Columns["NOTES"].Header.VisiblePosition = 1;
            ugPackets.DisplayLayout.Bands[0].Columns["NOTES"].Width = 90;

            ugPackets.DisplayLayout.Bands[0].Columns["CHARCODE"].Header.Caption = "Код";
            ugPackets.DisplayLayout.Bands[0].Columns["CHARCODE"].Header.VisiblePosition = 2;
            ugPackets.DisplayLayout.Bands[0].Columns["CHARCODE"].Width = 80;

            ugPackets.DisplayLayout.Bands[0].Columns["DOCNAME"].Header.Caption = "Найменування";
            ugPackets.DisplayLayout.Bands[0].Columns["DOCNAME"].Header.VisiblePosition = 3;

            // These settings replace the designer's CellClickAction and RowSelectors values,
            // making the grid read-only with whole-row selection.
            ugPackets.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            ugPackets.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            ugPackets.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.False;
            ugPackets.DisplayLayout.Override.RowSelectors = DefaultableBoolean.True;
            ugPackets.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            ugPackets.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            ugPackets.DisplayLayout.Bands[0].SortedColumns.Add("NOTES", false);
            ugPackets.DisplayLayout.Bands[0].SortedColumns.Add("MODDATE", true);
        }

        /// <summary>
        /// Activates the first row whose trimmed NOTES equals dpaInsp ignoring case. For example,
        /// "x1" matches " X1 ". An empty dpaInsp leaves the grid's default active row.
        /// </summary>
        private void SetActiveRow()
        {
            if (!string.IsNullOrEmpty(dpaInsp))
            {
                foreach (UltraGridRow gr in ugPackets.Rows)
                {
                    if (gr.Cells["NOTES"].Value != null && gr.Cells["NOTES"].Value != DBNull.Value && dpaInsp.ToUpper() == gr.Cells["NOTES"].Value.ToString().Trim().ToUpper())
                    {
                        ugPackets.ActiveRow = gr;
                        // Scrolls only when the row is not already visible, then selects it so the
                        // highlight matches the active row.
                        if (!ugPackets.ActiveRowScrollRegion.VisibleRows.Contains(gr))
                        {
                            ugPackets.ActiveRowScrollRegion.ScrollRowIntoView(ugPackets.ActiveRow);
                        }
                        ugPackets.ActiveRow.Selected = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the table for the checked option. CurrentPacket queries existing packets again,
        /// and NewPacket queries the parent-forms list or empties the current table when there is
        /// none. It then repeats the same bind, format, select and state steps as Load.
        /// </summary>
        private void RefreshGrid()
        {
            if (uosPackType.CheckedItem.DataValue != null)
            {
                PacketDocsOper oper = (PacketDocsOper)Enum.Parse(typeof(PacketDocsOper), uosPackType.CheckedItem.DataValue.ToString());

                switch (oper)
                {
                    case PacketDocsOper.CurrentPacket:
                        dt = ObjHelper.GetReps.GetAllPacketsByPeriod(FormCode, PerDate, PerType, IDOrg, MoveType, 0);
                        break;
                    case PacketDocsOper.NewPacket:
                        var formInfo = ObjHelper.GetReps.GetPacketDPAFormList(FormCode, PerDate, 0, false, false, subSys);
                        if (formInfo.ParentFormsTable != null)
                        {
                            dt = formInfo.ParentFormsTable;
                        }
                        else
                        {
                            dt.Rows.Clear();
                        }
                        break;
                }
            }
            ugPackets.DataSource = dt;
            FormatGrid();
            SetActiveRow();
            ModifyGridState();
        }

        /// <summary>
        /// MODDATE and NOTES are hidden for NewPacket and shown otherwise; each is checked with
        /// Exists first. OK stays enabled for NewPacket even on an empty grid, but for
        /// CurrentPacket it needs at least one row. An empty grid is disabled under either option.
        /// </summary>
        private void ModifyGridState()
        {
            if (uosPackType.CheckedItem.DataValue != null)
            {
                PacketDocsOper oper = (PacketDocsOper)Enum.Parse(typeof(PacketDocsOper), uosPackType.CheckedItem.DataValue.ToString());
                if (ugPackets.DisplayLayout.Bands[0].Columns.Exists("MODDATE"))
                {
                    ugPackets.DisplayLayout.Bands[0].Columns["MODDATE"].Hidden = oper == PacketDocsOper.NewPacket;
                }
                if (ugPackets.DisplayLayout.Bands[0].Columns.Exists("NOTES"))
                {
                    ugPackets.DisplayLayout.Bands[0].Columns["NOTES"].Hidden = oper == PacketDocsOper.NewPacket;
                }
                btnOK.Enabled = oper == PacketDocsOper.NewPacket || (oper == PacketDocsOper.CurrentPacket && ugPackets.Rows.Count > 0);

            }
            ugPackets.Enabled = ugPackets.Rows.Count > 0;
        }

        /// <summary>
        /// A row whose NOTES matches dpaInsp is shown bold, as is any row with CONSOLED above 0.
        /// STATUS values 3, 4 and 5 each set a different ZvitColors foreground; other values keep
        /// the default colour.
        /// </summary>
        private void ugPackets_InitializeRow(object sender, InitializeRowEventArgs e)
        {
            if (!string.IsNullOrEmpty(dpaInsp) && e.Row.Cells["NOTES"].Value != null && e.Row.Cells["NOTES"].Value != DBNull.Value && dpaInsp.ToUpper() == e.Row.Cells["NOTES"].Value.ToString().Trim().ToUpper())
            {
                e.Row.Appearance.FontData.Bold = DefaultableBoolean.True;
            }

            if (e.Row.Cells["STATUS"].Value != DBNull.Value)
            {
                switch (Convert.ToInt32(e.Row.Cells["STATUS"].Value))
                {
                    case 3:
                        e.Row.Appearance.ForeColor = ZvitColors.RecError;
                        break;
                    case 4:
                        e.Row.Appearance.ForeColor = ZvitColors.RecImport;
                        break;
                    case 5:
                        e.Row.Appearance.ForeColor = ZvitColors.RecCopy;
                        break;
                }
            }

            if (e.Row.Cells["CONSOLED"].Value != DBNull.Value && Convert.ToInt32(e.Row.Cells["CONSOLED"].Value) > 0)
            {
                e.Row.Appearance.FontData.Bold = DefaultableBoolean.True;
            }
        }

        /// <summary>
        /// Any change of the checked option reloads the grid from the server.
        /// </summary>
        private void ultraOptionSet1_ValueChanged(object sender, EventArgs e)
        {
            if (uosPackType.CheckedItem.DataValue != null)
            {
                PacketDocsOper oper = (PacketDocsOper)Enum.Parse(typeof(PacketDocsOper), uosPackType.CheckedItem.DataValue.ToString());
                RefreshGrid();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The option items carry DataValue 0 and 1, the values that the selection
        /// getters compare and that RefreshGrid parses into PacketDocsOper, and index 0 is checked
        /// at start. btnOK and btnCancel set DialogResult and serve as the Accept and Cancel
        /// buttons, so Enter and Esc close the dialog with OK or Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            Appearance appearance = new Appearance();
            Appearance appearance2 = new Appearance();
            Appearance appearance3 = new Appearance();
            Appearance appearance4 = new Appearance();
            Appearance appearance5 = new Appearance();
            Appearance appearance6 = new Appearance();
            Appearance appearance7 = new Appearance();
            Appearance appearance8 = new Appearance();
            Appearance appearance9 = new Appearance();
            Appearance appearance10 = new Appearance();
            Appearance appearance11 = new Appearance();
            Appearance appearance12 = new Appearance();
            Appearance appearance13 = new Appearance();
            Appearance appearance14 = new Appearance();
            ValueListItem item = new ValueListItem();
            ValueListItem item2 = new ValueListItem();
            Appearance appearance15 = new Appearance();
            Appearance appearance16 = new Appearance();
            Appearance appearance17 = new Appearance();
            Appearance appearance18 = new Appearance();
            Appearance appearance19 = new Appearance();
            this.ultraPanel1 = new UltraPanel();
            this.uceUseToAll = new UltraCheckEditor();
            this.btnOK = new SimpleButton();
            this.btnCancel = new SimpleButton();
            this.lblChildDoc = new UltraLabel();
            this.ultraPanel3 = new UltraPanel();
            this.ugPackets = new UltraGrid();
            this.ultraPanel4 = new UltraPanel();
            this.ultraPanel2 = new UltraPanel();
            this.ultraGroupBox1 = new UltraGroupBox();
            this.uosPackType = new UltraOptionSet();
            this.lblDocName = new UltraLabel();
            this.ultraPanel5 = new UltraPanel();
            this.lblInspNumVal = new UltraLabel();
            this.lblInspNum = new UltraLabel();
            this.lblPeriodName = new UltraLabel();
            this.ultraLabel3 = new UltraLabel();
            this.ultraPanel1.ClientArea.SuspendLayout();
            this.ultraPanel1.SuspendLayout();
            ((ISupportInitialize)this.uceUseToAll).BeginInit();
            this.ultraPanel3.ClientArea.SuspendLayout();
            this.ultraPanel3.SuspendLayout();
            ((ISupportInitialize)this.ugPackets).BeginInit();
            this.ultraPanel4.SuspendLayout();
            this.ultraPanel2.ClientArea.SuspendLayout();
            this.ultraPanel2.SuspendLayout();
            ((ISupportInitialize)this.ultraGroupBox1).BeginInit();
            this.ultraGroupBox1.SuspendLayout();
            ((ISupportInitialize)this.uosPackType).BeginInit();
            this.ultraPanel5.ClientArea.SuspendLayout();
            this.ultraPanel5.SuspendLayout();
            base.SuspendLayout();
            this.ultraPanel1.ClientArea.Controls.Add(this.uceUseToAll);
            this.ultraPanel1.ClientArea.Controls.Add(this.btnOK);
            this.ultraPanel1.ClientArea.Controls.Add(this.btnCancel);
            this.ultraPanel1.Dock = DockStyle.Bottom;
            this.ultraPanel1.Location = new System.Drawing.Point(0, 350);
            this.ultraPanel1.Margin = new System.Windows.Forms.Padding(4);
            this.ultraPanel1.Name = "ultraPanel1";
            this.ultraPanel1.Size = new System.Drawing.Size(881, 52);
            this.ultraPanel1.TabIndex = 0;
            this.uceUseToAll.Location = new System.Drawing.Point(12, 14);
            this.uceUseToAll.Name = "uceUseToAll";
            this.uceUseToAll.Size = new System.Drawing.Size(0x14b, 0x14);
            this.uceUseToAll.TabIndex = 2;
            this.uceUseToAll.Text = "Застосувати для всіх додатків";
            this.uceUseToAll.Visible = false;
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.Appearance.Font = new System.Drawing.Font("Segoe UI", 9f);
            this.btnOK.Appearance.Options.UseFont = true;
            this.btnOK.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(0x29d, 9);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(100, 0x1c);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.Appearance.Font = new System.Drawing.Font("Segoe UI", 9f);
            this.btnCancel.Appearance.Options.UseFont = true;
            this.btnCancel.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(777, 9);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 0x1c);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Скасувати";
            appearance.FontData.SizeInPoints = 10f;
            appearance.TextVAlignAsString = "Middle";
            this.lblChildDoc.Appearance = appearance;
            this.lblChildDoc.AutoSize = true;
            this.lblChildDoc.Dock = DockStyle.Top;
            this.lblChildDoc.Location = new System.Drawing.Point(0, 0x1b);
            this.lblChildDoc.Margin = new System.Windows.Forms.Padding(4);
            this.lblChildDoc.Name = "lblChildDoc";
            this.lblChildDoc.Padding = new System.Drawing.Size(10, 3);
            this.lblChildDoc.Size = new System.Drawing.Size(881, 6);
            this.lblChildDoc.TabIndex = 1;
            this.ultraPanel3.ClientArea.Controls.Add(this.ugPackets);
            this.ultraPanel3.ClientArea.Controls.Add(this.ultraPanel4);
            this.ultraPanel3.ClientArea.Controls.Add(this.ultraPanel2);
            this.ultraPanel3.Dock = DockStyle.Fill;
            this.ultraPanel3.Location = new System.Drawing.Point(0, 0x45);
            this.ultraPanel3.Margin = new System.Windows.Forms.Padding(4);
            this.ultraPanel3.Name = "ultraPanel3";
            this.ultraPanel3.Size = new System.Drawing.Size(881, 0x119);
            this.ultraPanel3.TabIndex = 5;
            appearance2.BackColor = SystemColors.Window;
            appearance2.BorderColor = SystemColors.InactiveCaption;
            this.ugPackets.DisplayLayout.Appearance = appearance2;
            this.ugPackets.DisplayLayout.BorderStyle = UIElementBorderStyle.Solid;
            this.ugPackets.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
            appearance3.BackColor = SystemColors.ActiveBorder;
            appearance3.BackColor2 = SystemColors.ControlDark;
            appearance3.BackGradientStyle = GradientStyle.Vertical;
            appearance3.BorderColor = SystemColors.Window;
            this.ugPackets.DisplayLayout.GroupByBox.Appearance = appearance3;
            appearance4.ForeColor = SystemColors.GrayText;
            this.ugPackets.DisplayLayout.GroupByBox.BandLabelAppearance = appearance4;
            this.ugPackets.DisplayLayout.GroupByBox.BorderStyle = UIElementBorderStyle.Solid;
            this.ugPackets.DisplayLayout.GroupByBox.Hidden = true;
            appearance5.BackColor = SystemColors.ControlLightLight;
            appearance5.BackColor2 = SystemColors.Control;
            appearance5.BackGradientStyle = GradientStyle.Horizontal;
            appearance5.ForeColor = SystemColors.GrayText;
            this.ugPackets.DisplayLayout.GroupByBox.PromptAppearance = appearance5;
            this.ugPackets.DisplayLayout.MaxColScrollRegions = 1;
            this.ugPackets.DisplayLayout.MaxRowScrollRegions = 1;
            appearance6.BackColor = SystemColors.Window;
            appearance6.ForeColor = SystemColors.ControlText;
            this.ugPackets.DisplayLayout.Override.ActiveCellAppearance = appearance6;
            appearance7.BackColor = SystemColors.Highlight;
            appearance7.ForeColor = SystemColors.HighlightText;
            this.ugPackets.DisplayLayout.Override.ActiveRowAppearance = appearance7;
            this.ugPackets.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Dotted;
            this.ugPackets.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.Dotted;
            appearance8.BackColor = SystemColors.Window;
            this.ugPackets.DisplayLayout.Override.CardAreaAppearance = appearance8;
            appearance9.BorderColor = Color.Silver;
            appearance9.TextTrimming = TextTrimming.EllipsisCharacter;
            this.ugPackets.DisplayLayout.Override.CellAppearance = appearance9;
            this.ugPackets.DisplayLayout.Override.CellClickAction = CellClickAction.EditAndSelectText;
            this.ugPackets.DisplayLayout.Override.CellPadding = 0;
            appearance10.BackColor = SystemColors.Control;
            appearance10.BackColor2 = SystemColors.ControlDark;
            appearance10.BackGradientAlignment = GradientAlignment.Element;
            appearance10.BackGradientStyle = GradientStyle.Horizontal;
            appearance10.BorderColor = SystemColors.Window;
            this.ugPackets.DisplayLayout.Override.GroupByRowAppearance = appearance10;
            appearance11.TextHAlignAsString = "Left";
            this.ugPackets.DisplayLayout.Override.HeaderAppearance = appearance11;
            this.ugPackets.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.SortMulti;
            this.ugPackets.DisplayLayout.Override.HeaderStyle = HeaderStyle.WindowsXPCommand;
            appearance12.BackColor = SystemColors.Window;
            appearance12.BorderColor = Color.Silver;
            this.ugPackets.DisplayLayout.Override.RowAppearance = appearance12;
            this.ugPackets.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
            appearance13.BackColor = SystemColors.ControlLight;
            this.ugPackets.DisplayLayout.Override.TemplateAddRowAppearance = appearance13;
            this.ugPackets.DisplayLayout.ScrollBounds = ScrollBounds.ScrollToFill;
            this.ugPackets.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
            this.ugPackets.Dock = DockStyle.Fill;
            this.ugPackets.Location = new System.Drawing.Point(156, 25);
            this.ugPackets.Margin = new System.Windows.Forms.Padding(4);
            this.ugPackets.Name = "ugPackets";
            this.ugPackets.Size = new System.Drawing.Size(725, 256);
            this.ugPackets.TabIndex = 1;
            this.ugPackets.Text = "ultraGrid1";
            this.ugPackets.InitializeRow += new InitializeRowEventHandler(this.ugPackets_InitializeRow);
            this.ultraPanel4.Dock = DockStyle.Top;
            this.ultraPanel4.Location = new System.Drawing.Point(156, 0);
            this.ultraPanel4.Margin = new System.Windows.Forms.Padding(4);
            this.ultraPanel4.Name = "ultraPanel4";
            this.ultraPanel4.Size = new System.Drawing.Size(725, 25);
            this.ultraPanel4.TabIndex = 2;
            this.ultraPanel2.ClientArea.Controls.Add(this.ultraGroupBox1);
            this.ultraPanel2.Dock = DockStyle.Left;
            this.ultraPanel2.Location = new System.Drawing.Point(0, 0);
            this.ultraPanel2.Margin = new System.Windows.Forms.Padding(4);
            this.ultraPanel2.Name = "ultraPanel2";
            this.ultraPanel2.Size = new System.Drawing.Size(156, 0x119);
            this.ultraPanel2.TabIndex = 0;
            this.ultraGroupBox1.Controls.Add(this.uosPackType);
            this.ultraGroupBox1.Location = new System.Drawing.Point(4, 12);
            this.ultraGroupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.ultraGroupBox1.Name = "ultraGroupBox1";
            this.ultraGroupBox1.Size = new System.Drawing.Size(148, 87);
            this.ultraGroupBox1.TabIndex = 4;
            this.ultraGroupBox1.Text = "Оберіть пачку";
            appearance14.BorderColor = Color.Transparent;
            this.uosPackType.Appearance = appearance14;
            this.uosPackType.CheckedIndex = 0;
            this.uosPackType.Dock = DockStyle.Fill;
            item.DataValue = 0;
            item.DisplayText = "Нова";
            item2.DataValue = 1;
            item2.DisplayText = "Наявна";
            this.uosPackType.Items.AddRange(new ValueListItem[] { item, item2 });
            this.uosPackType.ItemSpacingVertical = 10;
            this.uosPackType.Location = new System.Drawing.Point(3, 19);
            this.uosPackType.Margin = new System.Windows.Forms.Padding(4);
            this.uosPackType.Name = "uosPackType";
            this.uosPackType.Size = new System.Drawing.Size(142, 65);
            this.uosPackType.TabIndex = 0;
            this.uosPackType.Text = "Нова";
            this.uosPackType.UseFlatMode = DefaultableBoolean.True;
            this.uosPackType.ValueChanged += new EventHandler(this.ultraOptionSet1_ValueChanged);
            appearance15.FontData.BoldAsString = "True";
            appearance15.FontData.SizeInPoints = 10f;
            appearance15.TextVAlignAsString = "Middle";
            this.lblDocName.Appearance = appearance15;
            this.lblDocName.AutoSize = true;
            this.lblDocName.Dock = DockStyle.Top;
            this.lblDocName.Location = new System.Drawing.Point(0, 0);
            this.lblDocName.Margin = new System.Windows.Forms.Padding(4);
            this.lblDocName.Name = "lblDocName";
            this.lblDocName.Padding = new System.Drawing.Size(10, 3);
            this.lblDocName.Size = new System.Drawing.Size(881, 0x1b);
            this.lblDocName.TabIndex = 6;
            this.lblDocName.Text = "Документ: ";
            this.ultraPanel5.ClientArea.Controls.Add(this.lblInspNumVal);
            this.ultraPanel5.ClientArea.Controls.Add(this.lblInspNum);
            this.ultraPanel5.ClientArea.Controls.Add(this.lblPeriodName);
            this.ultraPanel5.ClientArea.Controls.Add(this.ultraLabel3);
            this.ultraPanel5.Dock = DockStyle.Top;
            this.ultraPanel5.Location = new System.Drawing.Point(0, 0x21);
            this.ultraPanel5.Margin = new System.Windows.Forms.Padding(4);
            this.ultraPanel5.Name = "ultraPanel5";
            this.ultraPanel5.Size = new System.Drawing.Size(881, 0x24);
            this.ultraPanel5.TabIndex = 2;
            appearance16.FontData.SizeInPoints = 10f;
            appearance16.TextVAlignAsString = "Middle";
            this.lblInspNumVal.Appearance = appearance16;
            this.lblInspNumVal.AutoSize = true;
            this.lblInspNumVal.Dock = DockStyle.Fill;
            this.lblInspNumVal.Location = new System.Drawing.Point(0xf6, 0);
            this.lblInspNumVal.Margin = new System.Windows.Forms.Padding(4);
            this.lblInspNumVal.Name = "lblInspNumVal";
            this.lblInspNumVal.Padding = new System.Drawing.Size(10, 3);
            this.lblInspNumVal.Size = new System.Drawing.Size(635, 0x24);
            this.lblInspNumVal.TabIndex = 7;
            appearance17.FontData.BoldAsString = "True";
            appearance17.FontData.SizeInPoints = 10f;
            appearance17.TextVAlignAsString = "Middle";
            this.lblInspNum.Appearance = appearance17;
            this.lblInspNum.AutoSize = true;
            this.lblInspNum.Dock = DockStyle.Left;
            this.lblInspNum.Location = new System.Drawing.Point(0x6c, 0);
            this.lblInspNum.Margin = new System.Windows.Forms.Padding(4);
            this.lblInspNum.Name = "lblInspNum";
            this.lblInspNum.Padding = new System.Drawing.Size(10, 3);
            this.lblInspNum.Size = new System.Drawing.Size(0x8a, 0x24);
            this.lblInspNum.TabIndex = 8;
            this.lblInspNum.Text = "Код інспекції: ";
            appearance18.FontData.SizeInPoints = 10f;
            appearance18.TextVAlignAsString = "Middle";
            this.lblPeriodName.Appearance = appearance18;
            this.lblPeriodName.AutoSize = true;
            this.lblPeriodName.Dock = DockStyle.Left;
            this.lblPeriodName.Location = new System.Drawing.Point(0x58, 0);
            this.lblPeriodName.Margin = new System.Windows.Forms.Padding(4);
            this.lblPeriodName.Name = "lblPeriodName";
            this.lblPeriodName.Padding = new System.Drawing.Size(10, 3);
            this.lblPeriodName.Size = new System.Drawing.Size(20, 0x24);
            this.lblPeriodName.TabIndex = 6;
            appearance19.FontData.BoldAsString = "True";
            appearance19.FontData.SizeInPoints = 10f;
            appearance19.TextVAlignAsString = "Middle";
            this.ultraLabel3.Appearance = appearance19;
            this.ultraLabel3.AutoSize = true;
            this.ultraLabel3.Dock = DockStyle.Left;
            this.ultraLabel3.Location = new System.Drawing.Point(0, 0);
            this.ultraLabel3.Margin = new System.Windows.Forms.Padding(4);
            this.ultraLabel3.Name = "ultraLabel3";
            this.ultraLabel3.Padding = new System.Drawing.Size(10, 3);
            this.ultraLabel3.Size = new System.Drawing.Size(0x58, 0x24);
            this.ultraLabel3.TabIndex = 5;
            this.ultraLabel3.Text = "Період: ";
            base.AcceptButton = this.btnOK;
            base.AutoScaleDimensions = new System.Drawing.SizeF(8f, 16f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.btnCancel;
            base.ClientSize = new System.Drawing.Size(881, 402);
            base.Controls.Add(this.ultraPanel3);
            base.Controls.Add(this.ultraPanel1);
            base.Controls.Add(this.ultraPanel5);
            base.Controls.Add(this.lblChildDoc);
            base.Controls.Add(this.lblDocName);
            base.Margin = new System.Windows.Forms.Padding(4);
            this.MinimumSize = new System.Drawing.Size(594, 359);
            base.Name = "FormPacketsList";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Пачки звітів";
            base.Load += new EventHandler(this.FormPacketsList_Load);
            this.ultraPanel1.ClientArea.ResumeLayout(false);
            this.ultraPanel1.ResumeLayout(false);
            ((ISupportInitialize)this.uceUseToAll).EndInit();
            this.ultraPanel3.ClientArea.ResumeLayout(false);
            this.ultraPanel3.ResumeLayout(false);
            ((ISupportInitialize)this.ugPackets).EndInit();
            this.ultraPanel4.ResumeLayout(false);
            this.ultraPanel2.ClientArea.ResumeLayout(false);
            this.ultraPanel2.ResumeLayout(false);
            ((ISupportInitialize)this.ultraGroupBox1).EndInit();
            this.ultraGroupBox1.ResumeLayout(false);
            ((ISupportInitialize)this.uosPackType).EndInit();
            this.ultraPanel5.ClientArea.ResumeLayout(false);
            this.ultraPanel5.ClientArea.PerformLayout();
            this.ultraPanel5.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
