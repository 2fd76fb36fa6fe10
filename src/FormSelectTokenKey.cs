/*
 * Shows the secret keys stored on one hardware token as a tree and, in selection mode, lets the
 * user pick keys that belong to the current organization. When the form is shown, LoadKeys runs
 * EnumTokens on a thread-pool thread and pumps messages while it waits on a ManualResetEvent. It
 * then builds tree groups from the three lists the worker filled. EnumTokens finds the token again
 * among the enumerated devices, lists its keys, and titles and sorts each key using a certificate
 * or, failing that, a certificate request. Closing the form sets a break flag and waits on the
 * same event, so the worker finishes before the form goes away. Callers read the result through
 * GetSelectedKeys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ZvitClientInterface.Client;
using ZvitData;
using ZvitInterface;
using ZvitInterface.Doc;
using ZvitInterface.UniCrypt;
using DMF.Config;
using ZvitInterface.Properties;
using Common.UI;
using Infragistics.Win.UltraWinTree;
using DevExpress.XtraEditors;

namespace ZvitClientInterface
{
    /// <summary>
    /// Формка підбору ключа на токені
    /// </summary>
    public class FormSelectTokenKey : FormZBase
    {
        /// <summary>
        /// Повертає вибрані користувачем ключі
        /// </summary>
        /// <returns></returns>
        public List<ItemData> GetSelectedKeys()
        {
            // Starts from the selected nodes, or from the active node when nothing is selected
            // (the tree is single-select). A key node adds its own ItemData. The "Поточна
            // організація" root adds all of its child keys. Any other root adds nothing.
            List<ItemData> itDatAll = new List<ItemData>();
            List<UltraTreeNode> allNodes = new List<UltraTreeNode>();
            if (twKeys.SelectedNodes.Count == 0)
            {
                if (twKeys.ActiveNode != null)
                    allNodes.Add(twKeys.ActiveNode);
            }
            else
                allNodes.AddRange(twKeys.SelectedNodes.All.Where(n => n is UltraTreeNode).Select(n => n as UltraTreeNode));
            foreach (UltraTreeNode node in allNodes)
            {
                // A key node has no children, so the child loop below finds nothing for it. Roots
                // without a DataKey, such as "Інші організації" and "Невідомі ключі", are treated
                // as OtherKeys and skipped.
                if (node.DataKey is ItemData itDat)
                    itDatAll.Add(itDat);
                else if ((node.DataKey as KeysRootTreeNode? ?? KeysRootTreeNode.OtherKeys) != KeysRootTreeNode.MyKeys)
                    continue;
                foreach (UltraTreeNode childNode in node.Nodes)
                    if (childNode.DataKey is ItemData ittDat)
                        itDatAll.Add(ittDat);
            }
            return itDatAll;
        }


        /// <summary>
        /// Starts as the token passed in. The worker replaces it with the matching enumerated
        /// entry, and that entry's UseNamedKeys decides how the tree is grouped.
        /// </summary>
        private UADonglesTokenInfo _Token;
        /// <summary>
        /// True for picking mode with OK and Cancel. False gives a read-only list with a single
        /// close button.
        /// </summary>
        private bool _SelectKeys;

        /// <summary>
        /// Set whenever no load is running. It is created set, so closing the form before any load
        /// has started does not block.
        /// </summary>
        private ManualResetEvent _LoadComplete;
        /// <summary>
        /// Set by FormClosing and by LoadKeys. EnumTokens checks it before each token and each key
        /// so it can stop early.
        /// </summary>
        private bool _BreakLoad;

        private IContainer components = null;
        private SimpleButton btnCancel;
        private SimpleButton btnOk;
        private Panel panel1;
        private Label lblBtnSplit;
        private UltraTree twKeys;
        private Infragistics.Win.Misc.UltraLabel lblWait;

        /// <summary>
        /// Інформація про ключ, яка використовується для ініціалізації та доступна під час вибору ключа
        /// </summary>
        public class ItemData
        {
            /// <summary>
            /// Title is the text shown in the tree and returned by ToString. KeyId is the
            /// identifier the token reported for the key.
            /// </summary>
            public string Title { get; set; }
            public string KeyId { get; set; }

            public override string ToString()
            {
                return Title;
            }
        }

        /// <summary>
        /// Markers stored in a root node's DataKey. Only a MyKeys root enables OK and passes its
        /// children to GetSelectedKeys.
        /// </summary>
        private enum KeysRootTreeNode
        {
            MyKeys = 1,
            OtherKeys = 2,
        }

        public FormSelectTokenKey(UADonglesTokenInfo token, bool selectKeys)
        {
            InitializeComponent();
            if (Globals.InteropMode != PrgInteropMode.NativeUsed)
                CustomControls.SetButtonsStyle(btnCancel);
            lblWait.Dock = DockStyle.Fill;
            twKeys.Dock = DockStyle.Fill;

            _Token = token;
            _SelectKeys = selectKeys;

            // Created in the signalled state so the wait in FormClosing returns at once if Shown
            // never ran.
            _LoadComplete = new ManualResetEvent(true);
            _BreakLoad = false;

            // Read-only mode: Cancel and its spacer are hidden, and OK becomes an always-enabled
            // close button.
            if (!selectKeys)
            {
                btnCancel.Visible = false;
                lblBtnSplit.Visible = false;
                btnOk.Text = "Закрити";
                btnOk.Enabled = true;
                if (Globals.InteropMode != PrgInteropMode.NativeUsed)
                    CustomControls.SetButtonsStyle(btnOk);
            }
            else
            {
                if (Globals.InteropMode != PrgInteropMode.NativeUsed)
                    CustomControls.SetButtonsStyle(btnCancel);
                // OK stays disabled until twKeys_AfterActivate sees a node under the MyKeys root.
                btnOk.Enabled = false;
            }
        }

        /// <summary>
        /// Asks the worker to stop, then blocks until it signals. This keeps the form from closing
        /// while EnumTokens is still writing to the lists and to _Token.
        /// </summary>
        private void FormSelectTokenKey_FormClosing(object sender, FormClosingEventArgs e)
        {
            _BreakLoad = true;
            _LoadComplete.WaitOne();
        }

        /// <summary>
        /// Завантаження інформації про пристосування з ключами асинхронно з показом очікувального повідомлення 
        /// </summary>
        private void LoadKeys()
        {
            // Reset before the work is queued, so both the wait loop and FormClosing wait for this
            // run.
            _LoadComplete.Reset();
            _BreakLoad = false;

            lblWait.Show();
            twKeys.Hide();
            if (_SelectKeys)
                btnOk.Enabled = false;

            // Buckets the worker fills: keys whose code matches the current firm, keys with
            // another code, and keys with no code.
            List<ItemData> orgKeys = new List<ItemData>();
            List<ItemData> knownKeys = new List<ItemData>();
            List<ItemData> unknownKeys = new List<ItemData>();

            // The catch only logs, so Set is reached even if enumeration throws. Without that, the
            // polling loop below would never end.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    UADonglesTokenInfo? newToken = EnumTokens(orgKeys, knownKeys, unknownKeys);
                    if (newToken.HasValue)
                        _Token = newToken.Value;
                }
                catch (Exception ex)
                {
                    Logger.LogException("FormSelectTokenKey.LoadKeys", ex);
                }
                _LoadComplete.Set();
            });

            // Waits up to 100 ms at a time and processes messages in between, so the wait label
            // paints and the window can still be closed. Closing sets _BreakLoad.
            while (!_LoadComplete.WaitOne(100))
                Application.DoEvents();

            // Cleared even after a break, so an interrupted load leaves an empty tree.
            twKeys.Nodes.Clear();

            if (!_BreakLoad)
            {
                UltraTreeNode firstItem = null;

                if (orgKeys.Any())
                {
                    firstItem = twKeys.Nodes.Add();
                    firstItem.Text = "Поточна організація";
                    firstItem.DataKey = KeysRootTreeNode.MyKeys;
                    foreach (ItemData id in orgKeys)
                    {
                        UltraTreeNode subItem = firstItem.Nodes.Add();
                        subItem.Text = id.Title;
                        subItem.DataKey = id;
                    }
                }

                // Named-key tokens put every non-organization key in one group with a count, e.g.
                // 2 known + 1 unknown gives "Інші ключі (3)". Other tokens get separate groups for
                // known and unknown keys, and those groups carry no DataKey.
                if (_Token.UseNamedKeys())
                {
                    if (knownKeys.Any() || unknownKeys.Any())
                    {
                        UltraTreeNode firstItemT = twKeys.Nodes.Add();
                        firstItemT.Text = string.Format("Інші ключі ({0})", knownKeys.Count + unknownKeys.Count);
                        firstItemT.DataKey = KeysRootTreeNode.OtherKeys;
                        foreach (ItemData id in knownKeys)
                        {
                            UltraTreeNode subItem = firstItemT.Nodes.Add();
                            subItem.Text = id.Title;
                            subItem.DataKey = id;
                        }
                        foreach (ItemData id in unknownKeys)
                        {
                            UltraTreeNode subItem = firstItemT.Nodes.Add();
                            subItem.Text = id.Title;
                            subItem.DataKey = id;
                        }
                        // The first root created is the one expanded and activated, so the
                        // organization group wins whenever it exists.
                        firstItem = firstItem ?? firstItemT;
                    }
                }
                else
                {
                    if (knownKeys.Any())
                    {
                        UltraTreeNode firstItemA = twKeys.Nodes.Add();
                        firstItemA.Text = "Інші організації";
                        foreach (ItemData id in knownKeys)
                        {
                            UltraTreeNode subItem = firstItemA.Nodes.Add();
                            subItem.Text = id.Title;
                            subItem.DataKey = id;
                        }
                        firstItem = firstItem ?? firstItemA;
                    }
                    if (unknownKeys.Any())
                    {
                        UltraTreeNode firstItemU = twKeys.Nodes.Add();
                        firstItemU.Text = "Невідомі ключі";
                        foreach (ItemData id in unknownKeys)
                        {
                            UltraTreeNode subItem = firstItemU.Nodes.Add();
                            subItem.Text = id.Title;
                            subItem.DataKey = id;
                        }
                        firstItem = firstItem ?? firstItemU;
                    }
                }

                // Making this root active lets the AfterActivate handler decide whether OK is
                // enabled. It is enabled only for the MyKeys root.
                if (firstItem != null)
                {
                    firstItem.Expanded = true;
                    firstItem.Selected = true;
                    twKeys.ActiveNode = firstItem;
                }
            }

            lblWait.Hide();
            twKeys.Show();
            twKeys.Focus();
            // With no keys at all, OK stays disabled in selection mode.
            if (_SelectKeys && twKeys.Nodes.Count == 0)
                btnOk.Enabled = false;
        }

        /// <summary>
        /// Returns the enumerated entry that matches _Token, or _Token itself when there is no
        /// match. Returns null only when a break is requested during the token search.
        /// </summary>
        private UADonglesTokenInfo? EnumTokens(List<ItemData> orgKeys, List<ItemData> knownKeys, List<ItemData> unknownKeys)
        {
            UADonglesTokenInfo? findToken = null;
            UADonglesTokenInfo[] allTokens;
            int res = UniCryptWrapper.Dongles_EnumTokens(out allTokens);
            if (res == 0 && allTokens != null)
            {
                string tokenSerial = NormalizeTokenValue(_Token.TokenSerialNumber);
                string tokenProv = NormalizeTokenValue(_Token.ProviderName);
                foreach (var tokenInfo in allTokens)
                {
                    // Returning null leaves _Token unchanged and the key lists empty.
                    if (_BreakLoad)
                        return null;
                    // If the stored serial is blank after trimming, the match uses slot id plus
                    // provider. Otherwise it uses serial plus provider, ignoring case, so a stored
                    // " AB12 " matches an enumerated "ab12" from the same provider.
                    bool isTokens = (string.IsNullOrEmpty(tokenSerial)
                        ? tokenInfo.SlotId == _Token.SlotId && string.Equals(NormalizeTokenValue(tokenInfo.ProviderName), tokenProv, StringComparison.OrdinalIgnoreCase)
                        : string.Equals(NormalizeTokenValue(tokenInfo.TokenSerialNumber), tokenSerial, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(NormalizeTokenValue(tokenInfo.ProviderName), tokenProv, StringComparison.OrdinalIgnoreCase));
                    if (isTokens)
                    {
                        findToken = tokenInfo;
                        break;
                    }
                }
            }

            // When enumeration fails or finds no match, the original info is still used to list
            // keys.
            if (findToken == null)
                findToken = _Token;

            UADongleId findTokenId = UADongleId.FromInfo(findToken.Value);

            UADonglesKeyInfo[] allKeysId = null;
            var certIntf = ObjHelper.GetCert;
            res = UniCryptWrapper.Dongles_EnumTokenKeys(findTokenId, true, ref allKeysId);
            if (res == 0 && allKeysId != null)
            {
                foreach (var id in allKeysId)
                {
                    // Stops partway through the list. Keys already added are discarded anyway,
                    // because LoadKeys skips building the tree after a break.
                    if (_BreakLoad)
                        break;
                    ItemData itDat = new ItemData();

                    // The organization code comes from EDRPOU first, then from DRFO. An empty
                    // result sends the key to the unknown bucket.
                    CertDS.CERTIFDataTable cts = GetCertBySerialWithFallback(certIntf, id.keyId);
                    string org = null;
                    if (cts != null && cts.Rows.Count > 0)
                    {
                        itDat.Title = GetCertInfoTitle(cts[0]);
                        if (!cts[0].IsEDRPOUNull())
                            org = cts[0].EDRPOU;
                        else if (!cts[0].IsDRFONull())
                            org = cts[0].DRFO;
                    }
                    else
                    {
                        // No certificate was found, so the same key id is looked up as a
                        // certificate request.
                        CertReqInfo reqInfo = ObjHelper.GetCert.GetCertReqInfoBySerial(id.keyId);
                        if (reqInfo == null)
                        {
                            itDat.Title = "Невідомий секретний ключ (відсутній сертифікат)";
                            org = null;
                        }
                        else
                        {
                            itDat.Title = GetCertReqInfoTitle(reqInfo);
                            if (!string.IsNullOrEmpty(reqInfo.Edrpou))
                                org = reqInfo.Edrpou;
                            else if (!string.IsNullOrEmpty(reqInfo.Drfo))
                                org = reqInfo.Drfo;
                        }
                    }
                    itDat.KeyId = id.keyId;
                    // Compared with the current firm's code ignoring case, so a key whose code is
                    // "ab1" would count as the current organization's key when the current code is
                    // "AB1".
                    if (string.IsNullOrEmpty(org))
                        unknownKeys.Add(itDat);
                    else if (string.Compare(org, Globals.CurrentFirmEDRPOU, true) == 0)
                        orgKeys.Add(itDat);
                    else
                        knownKeys.Add(itDat);
                }
            }

            return findToken;
        }

        /// <summary>
        /// Builds "&lt;DRFO or EDRPOU&gt; &lt;ISNAME&gt; (&lt;role&gt;) &lt;usage&gt;". SIGNLEVEL
        /// 0–3 map to the director, accountant, stamp and employee captions, and any other value
        /// leaves the brackets empty. A null FORCRYPT or FORSIGN counts as allowed, so a row with
        /// both null gets the universal-key caption.
        /// </summary>
        private string GetCertInfoTitle(CertDS.CERTIFRow cERTIFRow)
        {
            StringBuilder name = new StringBuilder();
            if (!cERTIFRow.IsDRFONull())
                name.Append(cERTIFRow.DRFO);
            else
                name.Append(cERTIFRow.IsEDRPOUNull() ? string.Empty : cERTIFRow.EDRPOU);
            name.Append(" ");
            name.Append(cERTIFRow.IsISNAMENull() ? string.Empty : cERTIFRow.ISNAME);
            name.Append(" (");
            if (!cERTIFRow.IsSIGNLEVELNull())
            {
                switch (cERTIFRow.SIGNLEVEL)
                {
                    case 0:
                        name.Append(DocSigner.DirCaption);
                        break;
                    case 1:
                        name.Append(DocSigner.BuhCaption);
                        break;
                    case 2:
                        name.Append(DocSigner.StampCaption);
                        break;
                    case 3:
                        name.Append(DocSigner.EmployeeCaption);
                        break;
                }
            }
            name.Append(") ");
            bool forCrypt = (cERTIFRow.IsFORCRYPTNull() || cERTIFRow.FORCRYPT == 1);
            bool forSign = (cERTIFRow.IsFORSIGNNull() || cERTIFRow.FORSIGN == 1);
            if (forCrypt && forSign)
                name.Append(Resources.KeyUni);
            else if (forCrypt)
                name.Append(Resources.KeyCrypt);
            else if (forSign)
                name.Append(Resources.KeySign);
            string result = name.ToString().Trim();
            if (!string.IsNullOrEmpty(result))
                return result;
            return "Ключ " + cERTIFRow.SERIAL;
        }

        /// <summary>
        /// Null becomes empty and surrounding spaces are removed, so null and blank values compare
        /// as equal.
        /// </summary>
        private static string NormalizeTokenValue(string val)
        {
            return (val ?? string.Empty).Trim();
        }

        /// <summary>
        /// Repeatedly strips a trailing "00". For example "A1B200" becomes "A1B2", "A10000" becomes
        /// "A1", and "ABC000" becomes "ABC0".
        /// </summary>
        private static string TrimPublicKeyIdFallback(string keyId)
        {
            if (string.IsNullOrEmpty(keyId))
                return keyId;
            string value = keyId.Trim();
            while (value.EndsWith("00", StringComparison.Ordinal))
                value = value.Substring(0, value.Length - 2);
            return value;
        }

        /// <summary>
        /// Tries the exact id first. A second lookup runs only when the trimmed id is non-empty and
        /// differs from the original ignoring case. For "0000" the trimmed id is empty, so the
        /// first result is returned as it is.
        /// </summary>
        private static CertDS.CERTIFDataTable GetCertBySerialWithFallback(ICert certIntf, string keyId)
        {
            const CertAppointment crtAppointment = CertAppointment.Unknown;

            CertDS.CERTIFDataTable cEERTIFDataTable = certIntf.GetCertBySerial(keyId, crtAppointment);
            if ((cEERTIFDataTable != null) && (cEERTIFDataTable.Rows.Count > 0))
                return cEERTIFDataTable;

            string fallbackKey = TrimPublicKeyIdFallback(keyId);
            if (!string.IsNullOrEmpty(fallbackKey) && !string.Equals(fallbackKey, keyId, StringComparison.OrdinalIgnoreCase))
                cEERTIFDataTable = certIntf.GetCertBySerial(fallbackKey, crtAppointment);

            return cEERTIFDataTable;
        }

        /// <summary>
        /// Builds "Заявка: &lt;DRFO or EDRPOU&gt; &lt;Title&gt; (&lt;role&gt;) &lt;usage&gt;".
        /// Corporate requests map to the stamp caption, FOP to the accountant caption, factory to
        /// the director caption and employee to the employee caption; unknown types show "-". An
        /// unmatched type also gets no usage text.
        /// </summary>
        private string GetCertReqInfoTitle(CertReqInfo reqInfo)
        {
            StringBuilder procTitle = new StringBuilder();
            procTitle.Append("Заявка: ");
            if (!string.IsNullOrEmpty(reqInfo.Drfo))
                procTitle.Append(reqInfo.Drfo);
            else
                procTitle.Append(!string.IsNullOrEmpty(reqInfo.Edrpou) ? reqInfo.Edrpou : string.Empty);
            procTitle.Append(" ");
            procTitle.Append(reqInfo.Title);
            procTitle.Append(" (");
            switch (reqInfo.ReqType)
            {
                case CertReqTypes.CorporactSign:
                case CertReqTypes.CorporactCrypt:
                case CertReqTypes.CorporactUni:
                    procTitle.Append(DocSigner.StampCaption);
                    break;

                case CertReqTypes.FOPSign:
                case CertReqTypes.FOPCrypt:
                case CertReqTypes.FOPUni:
                    procTitle.Append(DocSigner.BuhCaption);
                    break;
                case CertReqTypes.FactorySign:
                case CertReqTypes.FactoryCrypt:
                case CertReqTypes.FactoryUni:
                    procTitle.Append(DocSigner.DirCaption);
                    break;
                case CertReqTypes.EmployeeSign:
                case CertReqTypes.EmployeeCrypt:
                case CertReqTypes.EmployeeUni:
                    procTitle.Append(DocSigner.EmployeeCaption);
                    break;
                default:
                    procTitle.Append("-");
                    break;
            }
            procTitle.Append(") ");
            switch (reqInfo.ReqType)
            {
                case CertReqTypes.CorporactSign:
                case CertReqTypes.FOPSign:
                case CertReqTypes.FactorySign:
                case CertReqTypes.EmployeeSign:
                    procTitle.Append(Resources.KeySign);
                    break;
                case CertReqTypes.CorporactCrypt:
                case CertReqTypes.FOPCrypt:
                case CertReqTypes.FactoryCrypt:
                case CertReqTypes.EmployeeCrypt:
                    procTitle.Append(Resources.KeyCrypt);
                    break;
                case CertReqTypes.CorporactUni:
                case CertReqTypes.FOPUni:
                case CertReqTypes.FactoryUni:
                case CertReqTypes.EmployeeUni:
                    procTitle.Append(Resources.KeyUni);
                    break;
            }
            return procTitle.ToString();
        }

        /// <summary>
        /// Loading starts on Shown rather than in the constructor, so the window and its wait label
        /// are already visible while the token is read.
        /// </summary>
        private void FormSelectTokenKey_Shown(object sender, EventArgs e)
        {
            LoadKeys();
        }

        /// <summary>
        /// In selection mode, walks up to the root of the activated node. OK is enabled only when
        /// that root carries the MyKeys marker; a root with no marker counts as OtherKeys.
        /// </summary>
        private void twKeys_AfterActivate(object sender, NodeEventArgs e)
        {
            if (!_SelectKeys)
                return;
            UltraTreeNode activeNode = e.TreeNode;
            if (activeNode == null)
                btnOk.Enabled = false;
            else
            {
                while (activeNode.Parent != null)
                    activeNode = activeNode.Parent;
                var iid = activeNode.DataKey as KeysRootTreeNode?;
                btnOk.Enabled = ((iid ?? KeysRootTreeNode.OtherKeys) == KeysRootTreeNode.MyKeys);
            }
        }

        /// <summary>
        /// Disposes the designer container's components before the base form's own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The constructor docks lblWait and twKeys with Fill, so their positions
        /// and sizes here are overridden, and the tree allows selecting only one node at a time.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.UltraWinTree.Override override1 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblBtnSplit = new System.Windows.Forms.Label();
            this.twKeys = new Infragistics.Win.UltraWinTree.UltraTree();
            this.lblWait = new Infragistics.Win.Misc.UltraLabel();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.twKeys)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnCancel.Appearance.Options.UseFont = true;
            this.btnCancel.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCancel.Location = new System.Drawing.Point(404, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Скасувати";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnOk.Appearance.Options.UseFont = true;
            this.btnOk.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(317, 4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "ОК";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Controls.Add(this.lblBtnSplit);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(4, 302);
            this.panel1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.panel1.Size = new System.Drawing.Size(479, 27);
            this.panel1.TabIndex = 8;
            // 
            // lblBtnSplit
            // 
            this.lblBtnSplit.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblBtnSplit.Location = new System.Drawing.Point(392, 4);
            this.lblBtnSplit.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblBtnSplit.Name = "lblBtnSplit";
            this.lblBtnSplit.Size = new System.Drawing.Size(12, 23);
            this.lblBtnSplit.TabIndex = 3;
            // 
            // twKeys
            // 
            this.twKeys.Location = new System.Drawing.Point(296, 96);
            this.twKeys.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.twKeys.Name = "twKeys";
            override1.SelectionType = Infragistics.Win.UltraWinTree.SelectType.Single;
            this.twKeys.Override = override1;
            this.twKeys.Size = new System.Drawing.Size(60, 50);
            this.twKeys.TabIndex = 9;
            this.twKeys.AfterActivate += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.twKeys_AfterActivate);
            // 
            // lblWait
            // 
            appearance1.FontData.SizeInPoints = 10F;
            appearance1.TextHAlignAsString = "Center";
            appearance1.TextVAlignAsString = "Middle";
            this.lblWait.Appearance = appearance1;
            this.lblWait.Location = new System.Drawing.Point(292, 33);
            this.lblWait.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.lblWait.Name = "lblWait";
            this.lblWait.Size = new System.Drawing.Size(50, 12);
            this.lblWait.TabIndex = 10;
            this.lblWait.Text = "Зачекайте, завантажується перелік ключів...";
            this.lblWait.Visible = false;
            // 
            // FormSelectTokenKey
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(487, 333);
            this.Controls.Add(this.lblWait);
            this.Controls.Add(this.twKeys);
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "FormSelectTokenKey";
            this.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Перелік секретних ключів";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormSelectTokenKey_FormClosing);
            this.Shown += new System.EventHandler(this.FormSelectTokenKey_Shown);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.twKeys)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
