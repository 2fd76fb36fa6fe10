/*
 * Lists the hardware tokens reported by UniCryptWrapper in a one-column grid. It works either as a
 * picker that hands the chosen token back through Selected, or, in ShowNamedKeys mode, as a viewer
 * whose toolbar opens a key list dialog. The constructor sets up the controls for the mode and
 * then calls LoadTokens. LoadTokens runs DoLoadTokens on a pool thread while pumping UI messages,
 * filters the result and binds it to the grid. Each row is an ItemData whose Text is built once
 * from the token title, a PIN-lock marker and one line per key matched against certificate
 * lookups.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Data;
using DMF.Config;
using Common.UI;
using DevExpress.XtraEditors;

using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using ZvitInterface;
using ZvitInterface.UniCrypt;
using ZvitClientInterface.Client;
using static ZvitData.CertDS;

namespace ZvitClientInterface
{
    public class FormSelectToken : FormZBase
    {
        /// <summary>
        /// Passed with tbManager to MenuUtils.ChangeImagesForToolBar at the end of the constructor;
        /// its key matches the single toolbar tool, "showKeys".
        /// </summary>
        private static readonly Dictionary<string, string> _customRes = new Dictionary<string, string>()
        {
            {"showKeys", "open" }
        };

        /// <summary>
        /// Set once in the constructor. It decides the caption and the visible buttons, whether
        /// stationary tokens are skipped during enumeration, and what a row double-click does.
        /// </summary>
        private Mode _Mode;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.SimpleButton btnOk;
        private Infragistics.Win.UltraWinGrid.UltraGrid lwTokens;
        private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSource1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblBtnSplit;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager tbManager;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormSelectToken_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormSelectToken_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormSelectToken_Toolbars_Dock_Area_Bottom;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormSelectToken_Toolbars_Dock_Area_Top;

        /// <summary>
        /// InitializeComponent must run before anything else touches the controls. LoadTokens is
        /// called synchronously here, so the grid is already filled, or left empty, before the form
        /// is shown.
        /// </summary>
        public FormSelectToken(Mode mode)
        {
            _Mode = mode;
            InitializeComponent();
            if (Globals.InteropMode != PrgInteropMode.Default)
            {
                CustomControls.SetButtonsStyle(btnCancel);
            }
            // The viewing mode keeps the toolbar but hides Cancel and the spacer label beside it;
            // both selecting modes hide the toolbar instead.
            if (_Mode == Mode.ShowNamedKeys)
            {
                this.Text = "Встановлені носії";
                btnCancel.Visible = false;
                lblBtnSplit.Visible = false;
            }
            else
            {
                tbManager.Visible = false;
            }
            LoadTokens();

            // The toolbar is looked up by the key given to it in InitializeComponent, and it is
            // restyled only if that lookup returns it.
            var toolbarView = tbManager.Toolbars["tbView"];
            if (toolbarView != null)
            {
                toolbarView.Settings.HotTrackAppearance = new Infragistics.Win.Appearance() { BackColor = Color.Transparent };
                toolbarView.Settings.PressedAppearance = new Infragistics.Win.Appearance() { BackColor = Color.Transparent };
            }

            MenuUtils.ChangeImagesForToolBar(tbManager, _customRes);
        }


        /// <summary>
        /// Shows the main window's wait indicator, then blocks until the worker signals the
        /// AutoResetEvent, calling Application.DoEvents every 100 ms so the UI keeps repainting.
        /// After that it filters the items, binds them and sets the OK button and the first row.
        /// </summary>
        private void LoadTokens()
        {
            var status = Globals.MainWindow.ShowWait("Зачекайте..");

            AutoResetEvent e = new AutoResetEvent(false);
            List<ItemData> items = null;

            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    // An exception is logged and leaves items null; Set runs after the try/catch,
                    // so a failure still releases the wait loop below.
                    items = DoLoadTokens();
                }
                catch (Exception ex)
                {
                    Logger.LogException("FormSelectToken.LoadTokens", ex);
                }
                ((EventWaitHandle)state).Set();
            }, e);

            while (!e.WaitOne(100))
                Application.DoEvents();

            e.Dispose();

            // Drops null entries and tokens whose manufacturer ID, label and serial number are all
            // blank or whitespace. For example, a token with an empty label and serial but
            // manufacturer "M" is kept.
            items = items?.Where(i => i != null && i.Token != null &&
                                    (!string.IsNullOrWhiteSpace(i.Token.TokenManufacturerID) ||
                               !string.IsNullOrWhiteSpace(i.Token.TokenLabel) ||
                               !string.IsNullOrWhiteSpace(i.Token.TokenSerialNumber))).ToList();

            // The "showKeys" tool is turned off before rebinding; only the grid's row and cell
            // activation handlers turn it back on.
            EnableShowKeys(false);
            lwTokens.DataSource = items;

            // items is null after a failed load and empty when no token passed the filter; both
            // cases leave OK disabled, which also blocks the double-click accept.
            if (items?.Any() == true)
            {
                lwTokens.Rows[0].Activate();
                lwTokens.Rows[0].Selected = true;
                btnOk.Enabled = true;
            }
            else
            {
                btnOk.Enabled = false;
            }

            Globals.MainWindow.HideWait(status);
        }

        /// <summary>
        /// Runs on the pool thread. A nonzero code from the token enumeration is shown to the user
        /// and sets DialogResult to Cancel, returning an empty list. A null token array also gives
        /// an empty list.
        /// </summary>
        private List<ItemData> DoLoadTokens()
        {
            var items = new List<ItemData>();

            UADonglesTokenInfo[] tokenInfo;
            var r = UniCryptWrapper.Dongles_EnumTokens(out tokenInfo);
            if (r != 0)
            {
                MsgBox.Show("Помилка зчитування переліку токенів: " + r);
                this.DialogResult = DialogResult.Cancel;
                return items;
            }

            if (tokenInfo == null)
            {
                return items;
            }

            UADonglesKeyInfo[] keyInfo;

            foreach (var ti in tokenInfo)
            {
                // Stationary tokens are skipped only in SelectNamedKeysAndExcludeStationary mode.
                if ((_Mode == Mode.SelectNamedKeysAndExcludeStationary) && ti.IsStationary)
                {
                    continue;
                }
                r = UniCryptWrapper.Dongles_EnumTokenKeys(UADongleId.FromInfo(ti), out keyInfo);
                // A failed key enumeration still lists the token, with null Keys, which BuildText
                // treats like a token without keys.
                if (r != 0)
                {
                    keyInfo = null;
                }
                items.Add(new ItemData(ti, keyInfo));
            }

            return items;
        }

        /// <summary>
        /// In ShowNamedKeys mode a double-click opens the key list; in the other modes it closes
        /// the dialog with OK, but only while OK is enabled, that is, when at least one token was
        /// loaded.
        /// </summary>
        private void lwTokens_DoubleClickRow(object sender, Infragistics.Win.UltraWinGrid.DoubleClickRowEventArgs e)
        {
            if (_Mode == Mode.ShowNamedKeys)
            {
                ShowKeys();
            }
            else
            {
                if (btnOk.Enabled)
                    this.DialogResult = DialogResult.OK;
            }
        }

        public enum Mode
        {
            ShowNamedKeys, // перегляд ключів
            SelectNamedKeys, // вибір ключа
            SelectNamedKeysAndExcludeStationary // вибір без стаціонарних носіїв
        }

        #region Inner types

        /// <summary>
        /// Grid row object. The grid's single band column is named "Text" and binds to the Text
        /// property, and ToString returns the same string, or empty when it is null.
        /// </summary>
        private class ItemData
        {
            public UADonglesTokenInfo Token;
            public UADonglesKeyInfo[] Keys;

            public string Text { get; private set; }

            public ItemData(UADonglesTokenInfo token, UADonglesKeyInfo[] keys)
            {
                this.Token = token;
                this.Keys = keys;
                Text = BuildText();
            }

            public override string ToString()
            {
                return this.Text ?? string.Empty;
            }

            /// <summary>
            /// Line one is the non-empty trimmed manufacturer ID, label and serial joined by
            /// spaces: manufacturer "M", label "" and serial "123" give "M 123". Line two can start
            /// with a "[...] " PIN-locked marker, followed by a key header and then one
            /// five-space-indented line per key. Tokens without keys get a single named-keys or
            /// no-keys phrase instead.
            /// </summary>
            private string BuildText()
            {
                StringBuilder sb = new StringBuilder();

                // Show key name if available
                string title = string.Join(" ",
                    new[]
                    {
                        (Token.TokenManufacturerID ?? string.Empty).Trim(),
                        (Token.TokenLabel ?? string.Empty).Trim(),
                        (Token.TokenSerialNumber ?? string.Empty).Trim()
                    }.Where(v => !string.IsNullOrEmpty(v)));

                // Якщо нічого немає, покласти бодай щось інформативне:
                if (string.IsNullOrEmpty(title))
                {
                    // Used only when all three parts are empty after trimming: the slot
                    // description comes first, then a generic caption with the slot number.
                    string desc = (Token.SlotDescription ?? string.Empty).Trim();
                    title = !string.IsNullOrEmpty(desc)
                        ? desc
                        : string.Format("Захищений носій (Слот {0})", Token.SlotId);
                }

                sb.Append(title);
                sb.AppendLine();

                // Bit test on the token flags; the marker appears only when the user-PIN-locked
                // bit is set.
                if ((Token.TokenFlags & _CKFT.CKF_USER_PIN_LOCKED) == _CKFT.CKF_USER_PIN_LOCKED)
                {
                    sb.Append('[').Append(ZvitInterface.Properties.Resources.TokenUserPinLocked).Append("] ");
                }

                // Show key id if available:
                if (Keys?.Length > 0)
                {
                    if (Keys.Length > 1)
                    {
                        sb.Append("Захищений носій з секретними ключами:"); 
                    }
                    else
                    {
                        sb.Append("Захищений носій з секретним ключем:");
                    }
                    foreach (var ki in Keys)
                    {
                        sb.AppendLine();
                        // Each key first tries a certificate by key ID, using the exact ID and
                        // then the trimmed one. Next it tries owner info, which must have at least
                        // two elements, both non-null and not DBNull. The last resort prints the
                        // raw key ID.
                        var certTable = GetCertTableBySerial(ki.keyId);
                        if (certTable != null && certTable.Rows.Count > 0)
                        {
                            GetCertInfoTitle(sb, certTable[0]);
                        }
                        else
                        {
                            var oi = ObjHelper.GetCert.GetOwnerInfoBySerial(ki.keyId);
                            if (oi != null
                                && oi.Length >= 2
                                && oi[0] != null
                                && oi[0] != DBNull.Value
                                && oi[1] != null
                                && oi[1] != DBNull.Value)
                            {
                                sb.Append($"     {oi[0]} {ConvertReqTypeToStr(oi[1].ToString())} (відсутній сертифікат)");
                            }
                            else
                            {
                                sb.Append("     Секретний ключ " + ki.keyId + " (відсутній сертифікат)");
                            }
                        }
                    }
                }
                else
                {
                    bool namedKeys = this.Token.UseNamedKeys();
                    if (namedKeys)
                    {
                        sb.Append("Захищений носій з іменованими ключами");
                    }
                    else
                    {
                        sb.Append("Захищений носій (без ключів)");
                    }
                }

                return sb.ToString();
            }

            /// <summary>
            /// The second lookup runs only when trimming produced a non-empty ID that differs from
            /// the original, ignoring case. Otherwise the first result is returned as it stands,
            /// even if it is null or empty.
            /// </summary>
            private CERTIFDataTable GetCertTableBySerial(string keyId)
            {
                // 1) Точний пошук
                var cert = ObjHelper.GetCert.GetCertBySerial(keyId, CertAppointment.CERT_APPOINTMENT_BOTH);
                if (cert != null && cert.Rows.Count > 0)
                    return cert;

                // 2) Fallback: спробувати відрізати хвостові нулі
                var trimmed = TrimPublicKeyIdFallback(keyId);
                if (!string.IsNullOrEmpty(trimmed) &&
                    !string.Equals(trimmed, keyId, StringComparison.OrdinalIgnoreCase))
                {
                    cert = ObjHelper.GetCert.GetCertBySerial(trimmed, CertAppointment.CERT_APPOINTMENT_BOTH);
                }

                return cert;
            }

            /// <summary>
            /// Trims whitespace, then strips trailing "00" pairs repeatedly. "AB1200" becomes
            /// "AB12" and "A000" becomes "A0", while "0000" becomes "", which the caller then
            /// skips. Null or empty input is returned unchanged.
            /// </summary>
            private string TrimPublicKeyIdFallback(string keyId)
            {
                if (string.IsNullOrEmpty(keyId)) return keyId;

                // прибираємо пробіли навколо
                string id = keyId.Trim();

                while (id.EndsWith("00", StringComparison.Ordinal))
                {
                    id = id.Substring(0, id.Length - 2);
                }

                return id;
            }

            /// <summary>
            /// Appends the certificate's name, or nothing if it is null. SIGNLEVEL 0 to 3 adds a
            /// bracketed caption for director, accountant, stamp or employee, and any other value
            /// adds none. Then comes the usage label, with a null FORSIGN or FORCRYPT counted as
            /// enabled. If both flags are set to values other than 1, no usage label is appended.
            /// </summary>
            private void GetCertInfoTitle(StringBuilder sb, CERTIFRow cERTIFRow)
            {
                   sb.Append("     ");
                   sb.Append(cERTIFRow.IsISNAMENull() ? string.Empty : cERTIFRow.ISNAME);

                   if (!cERTIFRow.IsSIGNLEVELNull())
                       {
                           string level = null;
                           switch (cERTIFRow.SIGNLEVEL)
                               {
                                   case 0: level = ZvitInterface.Doc.DocSigner.DirCaption; break;
                                   case 1: level = ZvitInterface.Doc.DocSigner.BuhCaption; break;
                                   case 2: level = ZvitInterface.Doc.DocSigner.StampCaption; break;
                                   case 3: level = ZvitInterface.Doc.DocSigner.EmployeeCaption; break;
                               }
                           if (!string.IsNullOrEmpty(level))
                               {
                                   sb.Append(" (");
                                   sb.Append(level);
                                   sb.Append(")");
                               }
                       }
                   sb.Append(' ');

                   bool forSign = cERTIFRow.IsFORSIGNNull() || cERTIFRow.FORSIGN == 1;
                   bool forCrypt = cERTIFRow.IsFORCRYPTNull() || cERTIFRow.FORCRYPT == 1;
                   if (forCrypt && forSign)
                   {
                       sb.Append(ZvitInterface.Properties.Resources.KeyUni);
                   }
                   else if (forCrypt)
                   {
                       sb.Append(ZvitInterface.Properties.Resources.KeyCrypt);
                   }
                   else if (forSign)
                   {
                       sb.Append(ZvitInterface.Properties.Resources.KeySign);
                   }
            }

            /// <summary>
            /// Parses the value as a short and maps the full, online and proxy variants of each
            /// request type to one bracketed role label. Text that does not parse, and types not
            /// listed, give an empty string.
            /// </summary>
            private string ConvertReqTypeToStr(string val)
            {
                short reqType;
                if (string.IsNullOrEmpty(val) || !short.TryParse(val, out reqType))
                {
                    return "";
                }

                switch ((CertReqTypes)reqType)
                {
                    case CertReqTypes.CERT_REQTYPE_FULL_SIGN_FAST:
                    case CertReqTypes.CERT_REQTYPE_ONLINE_SIGN_FAST:
                    case CertReqTypes.CERT_REQTYPE_PROXY_SIGN_FAST:
                        return "(Печатка)";
                    case CertReqTypes.CERT_REQTYPE_FULL_SIGN_BUCH:
                    case CertReqTypes.CERT_REQTYPE_ONLINE_SIGN_BUCH:
                    case CertReqTypes.CERT_REQTYPE_PROXY_SIGN_BUCH:
                        return "(Бухгалтер)";
                    case CertReqTypes.CERT_REQTYPE_FULL_SIGN:
                    case CertReqTypes.CERT_REQTYPE_ONLINE_SIGN:
                    case CertReqTypes.CERT_REQTYPE_PROXY_SIGN:
                        return "(Директор)";
                    case CertReqTypes.CERT_REQTYPE_FULL_SIGN_EMPLOYEE:
                    case CertReqTypes.CERT_REQTYPE_ONLINE_SIGN_EMPLOYEE:
                    case CertReqTypes.CERT_REQTYPE_PROXY_SIGN_EMPLOYEE:
                        return "(Працівник)";
                    default:
                        return "";
                }
            }
        }
        #endregion

        /// <summary>
        /// The active row wins over the selection. The property is null when there is neither, or
        /// when the row's ListObject is not an ItemData.
        /// </summary>
        public UADonglesTokenInfo? Selected
        {
            get
            {
                ItemData i = null;
                if (lwTokens.ActiveRow != null)
                {
                    i = lwTokens.ActiveRow.ListObject as ItemData;
                }
                else if (lwTokens.Selected != null && lwTokens.Selected.Rows != null && lwTokens.Selected.Rows.Count != 0)
                {
                    i = lwTokens.Selected.Rows[0].ListObject as ItemData;
                }

                if (i == null)
                {
                    return null;
                }
                return i.Token;
            }
        }

        /// <summary>
        /// Does nothing when no token is selected. Otherwise it opens FormSelectTokenKey modally
        /// over this form and disposes it after it closes.
        /// </summary>
        private void ShowKeys()
        {
            var tokenInfo = Selected;
            if (tokenInfo != null)
            {
                using (var frm = new FormSelectTokenKey(tokenInfo.Value, false))
                {
                    frm.ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// Sets the tool's shared properties, so the instance placed on the "tbView" toolbar
        /// follows the change.
        /// </summary>
        private void EnableShowKeys(bool enable)
        {
            tbManager.Tools["showKeys"].SharedProps.Enabled = enable;
        }

        /// <summary>
        /// e.Tool is accessed null-safely; only the "showKeys" key is handled.
        /// </summary>
        private void tbManager_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            var name = e.Tool?.Key;
            if (name == "showKeys")
            {
                ShowKeys();
            }
        }

        /// <summary>
        /// Cell activation and row activation both re-enable the tool, so it becomes available once
        /// any row is active.
        /// </summary>
        private void lwTokens_AfterCellActivate(object sender, EventArgs e)
        {
            EnableShowKeys(true);
        }

        private void lwTokens_AfterRowActivate(object sender, EventArgs e)
        {
            EnableShowKeys(true);
        }

        /// <summary>
        /// components owns the data source and the toolbar manager created with it in
        /// InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. OK starts disabled; OK and Cancel close the form through their
        /// DialogResult and also act as AcceptButton and CancelButton. Multi-line cells with
        /// AutoFree row sizing let the multi-line ItemData.Text show in full. The grid and toolbar
        /// event handlers are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Text");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn1 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Column 0");
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("tbView");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("showKeys");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("showKeys");
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.lwTokens = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraDataSource1 = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblBtnSplit = new System.Windows.Forms.Label();
            this.tbManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._FormSelectToken_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormSelectToken_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormSelectToken_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormSelectToken_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            ((System.ComponentModel.ISupportInitialize)(this.lwTokens)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbManager)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnCancel.Appearance.Options.UseFont = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCancel.Location = new System.Drawing.Point(408, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Скасувати";
            // 
            // btnOk
            // 
            this.btnOk.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnOk.Appearance.Options.UseFont = true;
            this.btnOk.AutoWidthInLayoutControl = true;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(321, 4);
            this.btnOk.Name = "btnOk";
            this.btnOk.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "ОК";
            // 
            // lwTokens
            // 
            appearance1.BackColor = System.Drawing.SystemColors.Window;
            appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.lwTokens.DisplayLayout.Appearance = appearance1;
            this.lwTokens.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
            ultraGridColumn1.Header.Caption = "Встановлені носії";
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1});
            this.lwTokens.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.lwTokens.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.lwTokens.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance2.BorderColor = System.Drawing.SystemColors.Window;
            this.lwTokens.DisplayLayout.GroupByBox.Appearance = appearance2;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lwTokens.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
            this.lwTokens.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.lwTokens.DisplayLayout.GroupByBox.Hidden = true;
            appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance4.BackColor2 = System.Drawing.SystemColors.Control;
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lwTokens.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
            this.lwTokens.DisplayLayout.MaxColScrollRegions = 1;
            this.lwTokens.DisplayLayout.MaxRowScrollRegions = 1;
            appearance5.BackColor = System.Drawing.SystemColors.Window;
            appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lwTokens.DisplayLayout.Override.ActiveCellAppearance = appearance5;
            appearance6.BackColor = System.Drawing.SystemColors.Highlight;
            appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.lwTokens.DisplayLayout.Override.ActiveRowAppearance = appearance6;
            this.lwTokens.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.lwTokens.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.lwTokens.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance7.BackColor = System.Drawing.SystemColors.Window;
            this.lwTokens.DisplayLayout.Override.CardAreaAppearance = appearance7;
            appearance8.BorderColor = System.Drawing.Color.Silver;
            appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.lwTokens.DisplayLayout.Override.CellAppearance = appearance8;
            this.lwTokens.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.lwTokens.DisplayLayout.Override.CellMultiLine = Infragistics.Win.DefaultableBoolean.True;
            this.lwTokens.DisplayLayout.Override.CellPadding = 0;
            appearance9.BackColor = System.Drawing.SystemColors.Control;
            appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance9.BorderColor = System.Drawing.SystemColors.Window;
            this.lwTokens.DisplayLayout.Override.GroupByRowAppearance = appearance9;
            appearance10.TextHAlignAsString = "Left";
            this.lwTokens.DisplayLayout.Override.HeaderAppearance = appearance10;
            this.lwTokens.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.Select;
            this.lwTokens.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance11.BackColor = System.Drawing.SystemColors.Window;
            appearance11.BorderColor = System.Drawing.Color.Silver;
            this.lwTokens.DisplayLayout.Override.RowAppearance = appearance11;
            this.lwTokens.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.lwTokens.DisplayLayout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.AutoFree;
            this.lwTokens.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.Single;
            this.lwTokens.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.lwTokens.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
            this.lwTokens.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
            this.lwTokens.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.lwTokens.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.lwTokens.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.lwTokens.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lwTokens.Location = new System.Drawing.Point(0, 35);
            this.lwTokens.Name = "lwTokens";
            this.lwTokens.Size = new System.Drawing.Size(487, 267);
            this.lwTokens.TabIndex = 7;
            this.lwTokens.Text = "ultraGrid1";
            this.lwTokens.AfterCellActivate += new System.EventHandler(this.lwTokens_AfterCellActivate);
            this.lwTokens.AfterRowActivate += new System.EventHandler(this.lwTokens_AfterRowActivate);
            this.lwTokens.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(this.lwTokens_DoubleClickRow);
            // 
            // ultraDataSource1
            // 
            this.ultraDataSource1.Band.Columns.AddRange(new object[] {
            ultraDataColumn1});
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Controls.Add(this.lblBtnSplit);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 302);
            this.panel1.Margin = new System.Windows.Forms.Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(4);
            this.panel1.Size = new System.Drawing.Size(487, 31);
            this.panel1.TabIndex = 8;
            // 
            // lblBtnSplit
            // 
            this.lblBtnSplit.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblBtnSplit.Location = new System.Drawing.Point(396, 4);
            this.lblBtnSplit.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblBtnSplit.Name = "lblBtnSplit";
            this.lblBtnSplit.Size = new System.Drawing.Size(12, 23);
            this.lblBtnSplit.TabIndex = 3;
            // 
            // tbManager
            // 
            this.tbManager.DesignerFlags = 1;
            this.tbManager.DockWithinContainer = this;
            this.tbManager.DockWithinContainerBaseType = typeof(FormZBase);
            this.tbManager.ImageSizeSmall = new System.Drawing.Size(24, 24);
            this.tbManager.LockToolbars = true;
            this.tbManager.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.tbManager.ShowFullMenusDelay = 500;
            this.tbManager.ShowQuickCustomizeButton = false;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            buttonTool1.InstanceProps.Caption = "Перелік ключів";
            ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1});
            ultraToolbar1.Text = "tbView";
            this.tbManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
            this.tbManager.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            this.tbManager.ToolbarSettings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
            this.tbManager.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            this.tbManager.ToolbarSettings.FillEntireRow = Infragistics.Win.DefaultableBoolean.True;
            buttonTool2.SharedPropsInternal.Caption = "Переглянути ключі";
            this.tbManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool2});
            this.tbManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.tbManager_ToolClick);
            // 
            // _FormSelectToken_Toolbars_Dock_Area_Left
            // 
            this._FormSelectToken_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormSelectToken_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.White;
            this._FormSelectToken_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormSelectToken_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormSelectToken_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 35);
            this._FormSelectToken_Toolbars_Dock_Area_Left.Margin = new System.Windows.Forms.Padding(2);
            this._FormSelectToken_Toolbars_Dock_Area_Left.Name = "_FormSelectToken_Toolbars_Dock_Area_Left";
            this._FormSelectToken_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 298);
            this._FormSelectToken_Toolbars_Dock_Area_Left.ToolbarsManager = this.tbManager;
            // 
            // _FormSelectToken_Toolbars_Dock_Area_Right
            // 
            this._FormSelectToken_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormSelectToken_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.White;
            this._FormSelectToken_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormSelectToken_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormSelectToken_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(487, 35);
            this._FormSelectToken_Toolbars_Dock_Area_Right.Margin = new System.Windows.Forms.Padding(2);
            this._FormSelectToken_Toolbars_Dock_Area_Right.Name = "_FormSelectToken_Toolbars_Dock_Area_Right";
            this._FormSelectToken_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 298);
            this._FormSelectToken_Toolbars_Dock_Area_Right.ToolbarsManager = this.tbManager;
            // 
            // _FormSelectToken_Toolbars_Dock_Area_Top
            // 
            this._FormSelectToken_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormSelectToken_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.White;
            this._FormSelectToken_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormSelectToken_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormSelectToken_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormSelectToken_Toolbars_Dock_Area_Top.Margin = new System.Windows.Forms.Padding(2);
            this._FormSelectToken_Toolbars_Dock_Area_Top.Name = "_FormSelectToken_Toolbars_Dock_Area_Top";
            this._FormSelectToken_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(487, 35);
            this._FormSelectToken_Toolbars_Dock_Area_Top.ToolbarsManager = this.tbManager;
            // 
            // _FormSelectToken_Toolbars_Dock_Area_Bottom
            // 
            this._FormSelectToken_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormSelectToken_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.White;
            this._FormSelectToken_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormSelectToken_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormSelectToken_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 333);
            this._FormSelectToken_Toolbars_Dock_Area_Bottom.Margin = new System.Windows.Forms.Padding(2);
            this._FormSelectToken_Toolbars_Dock_Area_Bottom.Name = "_FormSelectToken_Toolbars_Dock_Area_Bottom";
            this._FormSelectToken_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(487, 0);
            this._FormSelectToken_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.tbManager;
            // 
            // FormSelectToken
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(487, 333);
            this.Controls.Add(this.lwTokens);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._FormSelectToken_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormSelectToken_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormSelectToken_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this._FormSelectToken_Toolbars_Dock_Area_Top);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSelectToken";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Оберіть пристрій";
            ((System.ComponentModel.ISupportInitialize)(this.lwTokens)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource1)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tbManager)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
