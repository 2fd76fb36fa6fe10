/*
 * Shows a find dialog for a grid: it collects the search text, a case flag and, in one mode, a
 * whole-match flag, and hands the search itself to delegates the caller supplies. Each constructor
 * stores a searchNext delegate plus one of three search delegates, which differ in the arguments
 * they take. Every press of Find compares the current inputs with the last ones it stored in the
 * _search* fields. A change runs the full search and stores the new inputs; no change calls
 * searchNext instead. The Find button is enabled only while the text is not blank.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common;
using Common.Logger;
using DevExpress.XtraEditors;
using Infragistics.Win.UltraWinEditors;
using ZvitClientInterface.Client;
using ZvitClientInterface.Properties;
using Common.UI;
using Infragistics.Win.UltraWinGrid;
using ZvitInterface;

namespace ZvitClientInterface
{
    /// <summary>
    /// Діалог для пошуку в гріді
    /// </summary>
    public class FormGridSearch : FormZBase
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public FormGridSearch()
        {
            Application.DoEvents();
            
            InitializeComponent();
            // Outside MultyUser interop mode the Cancel button gets the shared button style; in
            // MultyUser mode it keeps its designer look.
            if (Globals.InteropMode != PrgInteropMode.MultyUser)
            {
                Common.UI.CustomControls.SetButtonsStyle(
                    btnCancel);
            }            
            this.cmbWhat.Appearance.BackColor = Color.Cornsilk;
        }

        /// <summary>
        /// Будова форми з делегатом для пошуку
        /// </summary>
        /// <param name="searchNext">searchNext</param>
        /// <param name="doSearch">doSearch</param>
        public FormGridSearch(SearchNextDelegate searchNext, DoSearchDelegate doSearch)            
            : this()
        {
            // With this overload, Find compares only the text: a new text calls doSearch, and the
            // same text again calls searchNext.
            _searchNext = searchNext;
            _doSearch = doSearch;
        }

        /// <summary>
        /// Будова форми з делегатом для пошуку
        /// </summary>
        /// <param name="searchNext">searchNext</param>
        /// <param name="doSearch2">doSearch2</param>
        public FormGridSearch(SearchNextDelegate searchNext, DoSearchDelegate2 doSearch2)
            : this()
        {
            // With this overload, both the text and the case flag decide whether Find starts a new
            // search.
            _searchNext = searchNext;
            _doSearch2 = doSearch2;
        }

        /// <summary>
        /// Only this overload makes the whole-match box visible; the others leave whatever the
        /// resources set, and Find compares all three inputs before reusing the last search.
        /// </summary>
        public FormGridSearch(SearchNextDelegate searchNext, DoSearchDelegate3 doSearch3)
           : this()
        {
            _searchNext = searchNext;
            _doSearch3 = doSearch3;
            this.cbWholeMatch.Visible = true;
        }
        /// <summary>
        /// Текст для пошуку
        /// </summary>
        public string SearchText
        {
            get
            {
                return this.cmbWhat.Text;
            }
            set
            {
                this.cmbWhat.Text = value;
            }
        }

        /// <summary>
        /// Враховувати регістр
        /// </summary>
        public bool MachCase
        {
            get
            {
                return cbCase.Checked;
            }
            set
            {
                cbCase.Checked = value;
            }
        }

        /// <summary>
        /// Повний збіг рядка
        /// </summary>
        public bool WholeMatch
        {
            get
            {
                return cbWholeMatch.Checked;
            }
            set
            {
                cbWholeMatch.Checked = value;
            }
        }

        /// <summary>
        /// Старий текст для пошуку
        /// </summary>
        private string _searchWhat;

        /// <summary>
        /// Старий регістр для пошуку
        /// </summary>
        private bool _searchMachCase;

        /// <summary>
        /// Old WholeMatch
        /// </summary>
        private bool _searchWholeMach; 

        /// <summary>
        /// Делегат для пошуку далі
        /// </summary>
        private SearchNextDelegate _searchNext;

        /// <summary>
        /// Делегат для пошуку
        /// </summary>
        private DoSearchDelegate _doSearch;

        /// <summary>
        /// Делегат для пошуку
        /// </summary>
        private DoSearchDelegate2 _doSearch2;

        /// <summary>
        /// Делегат для пошуку
        /// </summary>
        private DoSearchDelegate3 _doSearch3;

        private System.ComponentModel.IContainer components;

        private Infragistics.Win.Misc.UltraPanel pnlMain;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.Misc.UltraPanel pnlBtn;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor cbCase;
        /// <summary>
        /// A text editor despite its prefix; SearchText reads and writes its Text, and every edit
        /// rechecks whether Find is enabled.
        /// </summary>
        private Infragistics.Win.UltraWinEditors.UltraTextEditor cmbWhat;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor cbWholeMatch;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.SimpleButton btnFind;

        #region Реакції на події

        /// <summary>
        /// Реакція на натискання кнопки Знайти
        /// </summary>
        /// <param name="sender">Хто викликав</param>
        /// <param name="e">Параметри події</param>
        private void btnFind_Click(object sender, EventArgs e)
        {
           
            // Each constructor assigns just one of the three delegate fields, so at most one
            // branch below runs; with the parameterless constructor none runs and Find only sets
            // DialogResult.
            if (_doSearch != null)
            {
                // _searchWhat starts null and Find is enabled only for non-blank text, so a first
                // press with text takes the else branch and runs the full search.
                if (_searchWhat == SearchText)
                {
                    _searchNext();
                }
                else
                {
                    // The inputs are stored before searching so that the next press with the same
                    // values goes to _searchNext; the caption then reads "Знайти далі".
                    _searchWhat = SearchText;
                    _doSearch(null);
                    btnFind.Text = "Знайти далі";
                }
            }

            if (_doSearch2 != null)
            {
                // Changing only the case box also restarts: "abc" with case off, then "abc" with
                // case on, calls _doSearch2 twice rather than _searchNext once.
                if (_searchWhat == SearchText && _searchMachCase == MachCase)
                {
                    _searchNext();
                }
                else
                {
                    _searchWhat = SearchText;
                    _searchMachCase = MachCase;
                    _doSearch2(null, null);
                    btnFind.Text = "Знайти далі";
                }
            }

            if (_doSearch3 != null)
            {
                // A difference in any one of text, case or whole-match calls _doSearch3, which
                // takes no arguments.
                if (_searchWhat == SearchText && _searchMachCase == MachCase && _searchWholeMach == WholeMatch)
                {
                    _searchNext();
                }
                else
                {
                    _searchWhat = SearchText;
                    _searchMachCase = MachCase;
                    _searchWholeMach = WholeMatch;
                    _doSearch3();
                    btnFind.Text = "Знайти далі";
                }
            }

            // When the form was opened with ShowDialog, setting DialogResult closes it; the stored
            // inputs remain in the fields, so showing the same instance again with the same text
            // continues with _searchNext.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Реакція на натискання кнопки Відмінити
        /// </summary>
        /// <param name="sender">Хто викликав</param>
        /// <param name="e">Параметри події</param>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // btnCancel also carries DialogResult.Cancel and is the form's CancelButton, so Escape
            // ends up here too.
            Close();
        }

        /// <summary>
        /// Процедура-обробник події для введення тексту
        /// </summary>
        /// <param name="sender">Об'єкт, що ініціює подію</param>
        /// <param name="e">Параметри події</param>
        private void cmbWhat_TextChanged(object sender, System.EventArgs e)
        {
            // Trim keeps Find disabled for text made only of spaces, e.g. "  " gives length 0.
            this.btnFind.Enabled = this.cmbWhat.Text.Trim().Length > 0;
        }

        #endregion Реакції на події

        private void FormGridSearch_Load(object sender, EventArgs e)
        {
            // Places the dialog in the middle of the screen rather than relative to its owner.
            CenterToScreen();
            // This runs after any SearchText set before showing, so Find is enabled only when that
            // text is non-blank.
            btnFind.Enabled = this.cmbWhat.Text.Trim().Length > 0;
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Освобождает все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the base Form disposes the child
            // controls.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }                
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout, captions and fonts come from the form's resources via ApplyResources; this also
        /// wires the TextChanged, Click, Load and FormClosed handlers and makes Find and Cancel the
        /// Enter and Escape buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormGridSearch));
            this.pnlMain = new Infragistics.Win.Misc.UltraPanel();
            this.cbWholeMatch = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.cmbWhat = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.cbCase = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.pnlBtn = new Infragistics.Win.Misc.UltraPanel();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btnFind = new DevExpress.XtraEditors.SimpleButton();
            this.pnlMain.ClientArea.SuspendLayout();
            this.pnlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbWholeMatch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbWhat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCase)).BeginInit();
            this.pnlBtn.ClientArea.SuspendLayout();
            this.pnlBtn.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.ClientArea.Controls.Add(this.cbWholeMatch);
            this.pnlMain.ClientArea.Controls.Add(this.cmbWhat);
            this.pnlMain.ClientArea.Controls.Add(this.cbCase);
            this.pnlMain.ClientArea.Controls.Add(this.ultraLabel1);
            resources.ApplyResources(this.pnlMain, "pnlMain");
            this.pnlMain.Name = "pnlMain";
            // 
            // cbWholeMatch
            // 
            resources.ApplyResources(this.cbWholeMatch, "cbWholeMatch");
            this.cbWholeMatch.Name = "cbWholeMatch";
            // 
            // cmbWhat
            // 
            resources.ApplyResources(this.cmbWhat, "cmbWhat");
            this.cmbWhat.Name = "cmbWhat";
            this.cmbWhat.TextChanged += new System.EventHandler(this.cmbWhat_TextChanged);
            // 
            // cbCase
            // 
            resources.ApplyResources(this.cbCase, "cbCase");
            this.cbCase.Name = "cbCase";
            // 
            // ultraLabel1
            // 
            resources.ApplyResources(this.ultraLabel1, "ultraLabel1");
            this.ultraLabel1.Name = "ultraLabel1";
            // 
            // pnlBtn
            // 
            this.pnlBtn.ClientArea.Controls.Add(this.btnCancel);
            this.pnlBtn.ClientArea.Controls.Add(this.btnFind);
            resources.ApplyResources(this.pnlBtn, "pnlBtn");
            this.pnlBtn.Name = "pnlBtn";
            // 
            // btnCancel
            // 
            this.btnCancel.AllowFocus = false;
            this.btnCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btCancel.Appearance.Font")));
            this.btnCancel.Appearance.Options.UseFont = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnFind
            // 
            this.btnFind.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnFind.Appearance.Font")));
            this.btnFind.Appearance.Options.UseFont = true;
            this.btnFind.AutoWidthInLayoutControl = true;
            resources.ApplyResources(this.btnFind, "btnFind");
            this.btnFind.Name = "btnFind";
            this.btnFind.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
            // 
            // FormGridSearch
            // 
            this.AcceptButton = this.btnFind;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormGridSearch";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormGridSearch_FormClosed);
            this.Load += new System.EventHandler(this.FormGridSearch_Load);
            this.pnlMain.ClientArea.ResumeLayout(false);
            this.pnlMain.ClientArea.PerformLayout();
            this.pnlMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbWholeMatch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbWhat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCase)).EndInit();
            this.pnlBtn.ClientArea.ResumeLayout(false);
            this.pnlBtn.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Attached to FormClosed in InitializeComponent; its body is empty, so closing runs no
        /// extra logic.
        /// </summary>
        private void FormGridSearch_FormClosed(object sender, FormClosedEventArgs e)
        {
        }
    }
}
