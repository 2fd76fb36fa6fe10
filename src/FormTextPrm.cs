/*
 * Shows report or message text in a read-only rich text box inside a dialog, with toolbar actions
 * to print, save as RTF or open the text externally, and a bottom panel of answer buttons. Static
 * entry points build a form, fill the text box (plain, colour-marked by marker strings, or
 * coloured per ReportText item), set up the buttons, show it and return the chosen DialogResult or
 * answer index. The Load handler runs after that setup: it shows the main window's wait screen,
 * decides panel visibility and builds one button per answer variant before calling the optional
 * after-load action. The timer auto-clicks bt2 after a countdown, and FormClosed hides the wait
 * screen that Load showed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Utils;
using ZvitClientInterface.Client;
using ZvitClientInterface.Properties;
using ZvitInterface;

namespace ZvitClientInterface
{
    public class FormTextPrm : FormZBase
    {
        /// <summary>
        /// Report year, used only to build the default save name "pf&lt;year&gt;.rtf" when no save
        /// name is given.
        /// </summary>
        private int _CurrentYear;
        /// <summary>
        /// Default file name, without extension, offered by the Save toolbar button; ".rtf" is
        /// appended.
        /// </summary>
        private string _SaveFileName;

        /// <summary>
        /// Text written first by SetReportText, before the coloured items of _TextList; it must be
        /// set before SetReportText runs.
        /// </summary>
        private string _Message;

        // Список строк отчета, для конкретных значений цвета
        private List<ReportText> _TextList;

        /// <summary>
        /// Captions of the answer buttons; when not null, Load hides bt1–bt3 and builds one button
        /// per entry, tagged with its index.
        /// </summary>
        private string[] _VarAnswers;

        /// <summary>
        /// Optional callback for answer clicks that receives the form and the clicked index and
        /// returns the DialogResult to close with; when null, a click closes with OK.
        /// </summary>
        private Func<FormTextPrm, int, DialogResult> _VarAnswerFunc;

        /// <summary>
        /// Optional action run at the end of Load, after the answer buttons exist, so it can call
        /// members such as SetAnswersButtonEnable.
        /// </summary>
        private Action<FormTextPrm> _LoadAfterAction;

        // Индекс выбранного варианта ответа
        private int _VarAnswerNum = -1;
        /// <summary>
        /// Stays -1 unless an answer button is clicked, so callers can tell "closed without
        /// choosing" from index 0.
        /// </summary>
        public int VarAnswerNum { get { return _VarAnswerNum; } }

        // Секунды для таймера, по умолчанию 30
        private int _countDown = 30;
        /// <summary>
        /// Ticks left before the timer presses bt2; each tick is one second (interval 1000 ms).
        /// </summary>
        public int CountDown { get { return _countDown; } set { _countDown = value; } }

        /// <summary>
        /// Handle returned by ShowWaitScreen in Load and passed back to HideWait in FormClosed;
        /// null when no wait screen was shown.
        /// </summary>
        private object _waitScreenObject;
        // Кастомные ресурсы для тулбаров.
        private static Dictionary<string, string> _customRes = new Dictionary<string, string>
        {
            { "ubtnSave", "save" }, { "ubtnPrint", "print" }, { "ubtnExportWord", "export_to_word" }
        };

        /// <summary>
        /// Leaves the form in its default single-button state: only bt3 is visible, labelled OK,
        /// tagged DialogResult.OK and used as AcceptButton. Factory methods then reassign buttons
        /// as needed.
        /// </summary>
        private FormTextPrm()
        {
            InitializeComponent();

            // The custom button style is applied only outside Client interop mode.
            if (Globals.InteropMode != PrgInteropMode.Client)
            {
                Common.UI.CustomControls.SetButtonsStyle(new DevExpress.XtraEditors.SimpleButton[] { bt1, bt2 });
            }

            // Replaces toolbar images twice: first the general set, then the three keys mapped in
            // _customRes.
            MenuUtils.ChangeImagesForToolBarOld(tbManager, false);
            MenuUtils.ChangeImagesForToolBar(tbManager, _customRes, false);

            panel1.Visible = true;
            bt3.Visible = true;
            bt3.Text = Resource.MsgBoxOK;
            bt3.Click += bt_Click;
            this.AcceptButton = bt3;
            bt3.BringToFront();
            bt3.Tag = DialogResult.OK;
            bt1.Visible = false;
            bt2.Visible = false;

            // The toolbar may be missing by key, so the null check guards the appearance changes;
            // transparent hot-track and pressed colours stop the buttons from highlighting.
            UltraToolbar tb = tbManager.Toolbars["utbManager"];
            if (tb != null)
            {
                tb.Settings.HotTrackAppearance = new Infragistics.Win.Appearance { BackColor = Color.Transparent };
                tb.Settings.PressedAppearance = new Infragistics.Win.Appearance { BackColor = Color.Transparent };
            }
        }

        /// <summary>
        /// Creates a form with plain text and caption, then runs the custom image mapping once more
        /// after the private constructor.
        /// </summary>
        public FormTextPrm(string text, string caption) : this()
        {
            this.Text = caption;
            rtbText.Text = text;

            MenuUtils.ChangeImagesForToolBar(tbManager, _customRes, false);
        }

        /// <summary>
        /// Выводит текст в диалоговом окне
        /// </summary>
        /// <param name="currentYear"></param>
        /// <param name="text"></param>
        public static void CallFormTextPrm(int currentYear, string text)
        {
            // Builds the default caption from the year and delegates with no save name and no
            // answer variants.
            CallFormTextPrm(currentYear, text, "Підсумкова відомість за " + currentYear.ToString() + " рік");
        }

        /// <summary>
        /// Выводит текст в диалоговом окне с кастомным заголовком
        /// </summary>
        public static void CallFormTextPrm(int currentYear, string text, string caption)
        {
            CallFormTextPrmSafe(currentYear, text, caption, "", null);
        }

        /// <summary>
        /// Выводит текст в диалоговом окне с кастомным заголовком и название файла для сохранения.
        /// </summary>
        public static void CallFormTextPrm(int currentYear, string text, string caption, string saveFileName)
        {
            CallFormTextPrmSafe(currentYear, text, caption, saveFileName, null);
        }

        /// <summary>
        /// Runs the dialog through Utils.RunInMainThread and returns the answer index set inside
        /// the delegate; ret is 0 unless the delegate has run by the time of return.
        /// </summary>
        public static int CallFormTextPrmSafe(int currentYear, string text, string caption, string saveFileName, string[] variantsAnswer)
        {
            int ret = 0;

            Utils.RunInMainThread(() =>
            {
                ret = CallFormTextPrm(currentYear, text, caption, saveFileName, variantsAnswer);
            });
            
            return ret;
        }
        
        /// <summary>
        /// Выводит текст в диалоговом окне с кастомным заголовком и название файла для сохранения.
        /// </summary>
        /// <returns></returns>
        public static int CallFormTextPrm(int currentYear, string text, string caption, string saveFileName, string[] variantsAnswer)
        {
            // Builds and shows a modal dialog, marks up the text by content, and returns
            // _VarAnswerNum, which is -1 unless an answer button was clicked.
            FormTextPrm frm = new FormTextPrm();
            frm._CurrentYear = currentYear;
            frm._SaveFileName = saveFileName;
            frm._VarAnswers = variantsAnswer;
            
            frm.Text = caption;

            // If the text contains the accept marker, the whole text turns green and the other
            // markup is skipped, so the not-accept check below is never reached.
            if (text.IndexOf(NaklsResource.FindSkAccept) > -1)
            {
                frm.rtbText.Text = text;
                frm.rtbText.Select(0, text.Length);
                frm.rtbText.SelectionColor = Color.Green;
            }
            else
            {
                frm.rtbText.Text = text;

                // The bullet indent is applied only for this exact caption.
                if (caption == "Результат відправки")
                {
                    // Each "•" starts a range that runs to the next newline and gets a 10-pixel
                    // indent. E.g. in "A\n• x\n" the bullet is at 2, the newline at 5, so the
                    // selection is start 2, length 3.
                    for (int i = frm.rtbText.Text.IndexOf("•"); i > -1 && i < frm.rtbText.Text.Length; i = frm.rtbText.Text.IndexOf("•", i + 1))
                    {
                        int end = frm.rtbText.Text.IndexOf("\n", i);
                        if (end < 0)
                        {
                            // With no newline after the last bullet, the range ends one character
                            // before the end of the text.
                            end = frm.rtbText.Text.Length - 1;
                        }
                        frm.rtbText.SelectionStart = i;
                        frm.rtbText.SelectionLength = end - i;
                        frm.rtbText.SelectionIndent = 10;
                    }
                }

                // Any occurrence of the not-accept marker paints the whole text red.
                if (text.IndexOf(NaklsResource.FindSkNotAccept) >= 0)
                {
                    frm.rtbText.Select(0, text.Length);
                    frm.rtbText.SelectionColor = Color.Red;
                }
            }

            // Clears the selection so the caret sits at the top and nothing shows as highlighted.
            frm.rtbText.Select(0, 0);
            frm.ShowDialog();
            frm.Dispose();
            // Reads the private field after Dispose. The answer index set by c_Click is still
            // there to return.
            return frm._VarAnswerNum;
        }

        // Обработчик клика для кнопок выбора варианта ответа
        private void AddClickHandler(Control c)
        {
            // Each generated answer button shares c_Click; the index comes from the button's Tag,
            // so one handler serves all of them.
            c.Click += c_Click;
        }
        
        private void c_Click(object sender, EventArgs e)
        {
            // Tag holds the button's position in _VarAnswers, assigned in Load starting from 0.
            _VarAnswerNum = Convert.ToInt32(((Control)sender).Tag);
            if (_VarAnswerFunc == null)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            else
            {
                // Setting DialogResult on a modal form closes it. A callback may return None to
                // keep the dialog open, for example after changing button states.
                this.DialogResult = _VarAnswerFunc(this, this.VarAnswerNum);
            }
        }

        /// <summary>
        /// Вывод данных в диалоговое окно по списку элементов отчета.
        /// </summary>
        public static void CallFormTextPrm(int currentYear, List<ReportText> textList, string caption, string saveFileName)
        {
            // Shows a list of coloured report lines modally; there are no answer variants, so only
            // the default OK button appears.
            FormTextPrm frm = new FormTextPrm();
            frm._CurrentYear = currentYear;
            frm._SaveFileName = saveFileName;
            frm.Text = caption;
            frm._TextList = textList;
            frm.SetReportText();
            frm.ShowDialog();
            frm.Dispose();
        }

        /// <summary>
        /// Configures everything from FormTextShowConfig and returns the DialogResult. The chosen
        /// index reaches the caller only through VarAnswerFunc, and the using block disposes the
        /// form.
        /// </summary>
        public static DialogResult CallFormTextPrm(FormTextShowConfig frmCfg)
        {
            DialogResult retResult;
            using (FormTextPrm frm = new FormTextPrm())
            {
                frm._CurrentYear = frmCfg.CurrentYear;
                frm.Text = frmCfg.Caption;
                frm._SaveFileName = frmCfg.SaveFileName;
                frm._Message = frmCfg.Text;
                frm._TextList = frmCfg.TextList;
                // SetReportText needs _Message and _TextList assigned first. Answer variants and
                // callbacks are read later in Load and c_Click, so setting them afterwards still
                // works.
                frm.SetReportText();
                frm._VarAnswers = frmCfg.VariantsAnswer;
                frm._VarAnswerFunc = frmCfg.VarAnswerFunc;
                frm._LoadAfterAction = frmCfg.LoadAfterAction;
                retResult = frm.ShowDialog();
            }
            return retResult;
        }

        /// <summary>
        /// Shows the form without blocking and with the main window as owner. It is not disposed
        /// here, so its lifetime follows the owner and the user closing it.
        /// </summary>
        public static void CallFormTextPrmNoModal(string text, String caption, string saveFileName)
        {
            FormTextPrm frm = new FormTextPrm();
            frm._SaveFileName = saveFileName;
            
            frm.Text = caption;
            frm.rtbText.Text = text;

            frm.StartPosition = FormStartPosition.CenterScreen;
            frm.MinimizeBox = true;
            
            frm.Show(Globals.MainWindow as Form);
        }

        /// <summary>
        /// Same as ShowFromMainThread with the countdown timer started, so bt2 is pressed
        /// automatically when the count reaches zero.
        /// </summary>
        public static DialogResult ShowWithTimer(string text, string caption, string saveFileName, MessageBoxButtons buttons)
        {
            return ShowFromMainThread(text, caption, saveFileName, buttons, true);
        }

        /// <summary>
        /// Rearranges bt1–bt3 to mimic MessageBox buttons. In every branch bt3 is the
        /// cancel/negative button at the right and the Accept button is the leftmost positive one.
        /// Unlisted values keep the constructor's single OK button.
        /// </summary>
        public static DialogResult ShowFromMainThread(string text, string caption, string saveFileName,
            MessageBoxButtons buttons, bool runTimer = false)
        {
            FormTextPrm frm = new FormTextPrm();
            frm.Text = caption;
            frm.rtbText.Text = text;
            frm._SaveFileName = saveFileName;

            // Настройка кнопок
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    frm.bt3.Text = Resource.MsgBoxCancel;
                    frm.bt3.Tag = DialogResult.Cancel;
                    frm.CancelButton = frm.bt3;

                    frm.bt2.Visible = true;
                    frm.bt2.Text = Resource.MsgBoxOK;
                    frm.bt2.Click += frm.bt_Click;
                    frm.bt2.BringToFront();
                    frm.bt2.Tag = DialogResult.OK;
                    frm.AcceptButton = frm.bt2;
                    break;
                case MessageBoxButtons.YesNo:
                    frm.bt3.Text = Resource.MsgBoxNo;
                    frm.bt3.Tag = DialogResult.No;
                    frm.CancelButton = frm.bt3;

                    frm.bt2.Visible = true;
                    frm.bt2.Text = Resource.MsgBoxYes;
                    frm.bt2.Click += frm.bt_Click;
                    frm.bt2.BringToFront();
                    frm.bt2.Tag = DialogResult.Yes;
                    frm.AcceptButton = frm.bt2;
                    break;
                case MessageBoxButtons.YesNoCancel:
                    frm.bt3.Text = Resource.MsgBoxCancel;
                    frm.bt3.Tag = DialogResult.Cancel;
                    frm.CancelButton = frm.bt3;

                    frm.bt2.Visible = true;
                    frm.bt2.Text = Resource.MsgBoxNo;
                    frm.bt2.Click += frm.bt_Click;
                    frm.bt2.BringToFront();
                    frm.bt2.Tag = DialogResult.No;

                    frm.bt1.Visible = true;
                    frm.bt1.Text = Resource.MsgBoxYes;
                    frm.bt1.Click += frm.bt_Click;
                    frm.bt1.BringToFront();
                    frm.bt1.Tag = DialogResult.Yes;
                    frm.AcceptButton = frm.bt1;
                    break;
            }

            // The tick handler only counts while bt2 is visible, so with the single-OK layout the
            // timer changes nothing.
            if (runTimer)
            {
                frm.timerBtnYes.Start();
            }

            // Shown modally with the main window's Win32 handle as owner; the form is disposed
            // before the result is returned.
            DialogResult r = frm.ShowDialog(Globals.MainWindow.Win32Window);
            frm.Dispose();
            return r;
        }


        /// <summary>
        /// Single OK dialog on bt2 that counts down from countDown and then presses bt2 itself,
        /// returning OK. E.g. countDown 5 closes it after about five seconds if nobody clicks.
        /// </summary>
        public static DialogResult CallTimer(string text, string caption, int countDown)
        {
            FormTextPrm frm = new FormTextPrm();
            frm.Text = caption;
            frm.rtbText.Text = text;


            frm.bt3.Visible = false;
            frm.bt2.Visible = true;
            frm.bt2.Text = Resource.MsgBoxOK;
            frm.bt2.Click += frm.bt_Click;
            frm.bt2.BringToFront();
            frm.bt2.Tag = DialogResult.OK;
            frm.AcceptButton = frm.bt2;

            frm.CountDown = countDown;
            frm.timerBtnYes.Start();

            DialogResult r = frm.ShowDialog();
            frm.Dispose();
            return r;
        }

        /// <summary>
        /// Заполнение окна строками отчета с определенным цветом.
        /// </summary>
        private void SetReportText()
        {
            // start and end track the character range of the line just appended, so each
            // ReportText item is coloured by its Type. Info is green, Warning dark blue, Error
            // red, and None keeps the default colour.
            int start = 0;
            int end = 0;

            // The message, if any, goes first and uncoloured; end is moved past it so the first
            // item's range starts after it.
            if (!string.IsNullOrEmpty(_Message)) {
                this.rtbText.Text = _Message;
                end = rtbText.TextLength;
            }

            if (_TextList != null) {
                foreach (var textPart in _TextList) {
                    // Each item becomes its own line; the "\n" is counted into the range that
                    // follows.
                    this.rtbText.AppendText(textPart.Text + "\n");
                    start = end;
                    end = rtbText.TextLength;
                    rtbText.Select(start, end);
                    switch (textPart.Type) {
                        case ReportTextType.Info: {
                            rtbText.SelectionColor = Color.Green;
                        }
                        break;

                        case ReportTextType.Warning: {
                            rtbText.SelectionColor = Color.DarkBlue;
                        }
                        break;

                        case ReportTextType.Error: {
                            rtbText.SelectionColor = Color.Red;
                        }
                        break;

                        case ReportTextType.None: break;
                    }
                }
            }
            // Drops the last colour selection so the caret ends at the top.
            this.rtbText.Select(0, 0);
        }

        /// <summary>
        /// Получить протокол в формате текста
        /// </summary>
        public string ProtoText {
            get {
                return this.rtbText.Text;
            }
        }

        /// <summary>
        /// Получить протокол в формате форматированного текста (RichText)
        /// </summary>
        public string ProtoRtf {
            get {
                return rtbText.Rtf;
            }
            set {
                this.rtbText.Rtf = value;
            }
        }
        

        /// <summary>
        /// Добавление текста в протокол
        /// </summary>
        /// <param name="text"></param>
        public void AppendReportText(string text) {
            // Null or empty text is ignored; otherwise text is appended as is, without a newline.
            if (!string.IsNullOrEmpty(text)) {
                rtbText.AppendText(text);
            }
        }

        public void MoveToEnd() {
            // An empty box is left as is; otherwise the caret moves after the last character and
            // the view scrolls to it.
            if (string.IsNullOrEmpty(rtbText.Text))
                return;

            rtbText.Select(rtbText.TextLength, 0);
            rtbText.ScrollToCaret();
        }

        /// <summary>
        /// Установить доступность кнопки варианта ответа.
        /// </summary>
        /// <param name="buttonIndex">Номер кнопки</param>
        /// <param name="enable">Доступность</param>
        public void SetAnswersButtonEnable(int buttonIndex, bool enable)
        {
            // Does nothing when there are no answer variants, when the index is past the variant
            // count, or when the panel has fewer controls than the index.
            if (_VarAnswers == null || _VarAnswers.Length == 0 || buttonIndex >= _VarAnswers.Length || panel1.Controls.Count == 0 || buttonIndex >= panel1.Controls.Count)
            {
                return;
            }

            foreach (Control c in panel1.Controls)
            {
                // Matches buttons by Tag converted to int, so it only works after Load has
                // generated the tagged answer buttons.
                if (c is DevExpress.XtraEditors.SimpleButton && Convert.ToInt32(c.Tag) == buttonIndex)
                {
                    c.Enabled = enable;
                }
            }
        }

        private void bt_Click(object sender, EventArgs e)
        {
            // Used by bt1–bt3, whose Tag holds a DialogResult. That value becomes the form's
            // result before Close.
            DevExpress.XtraEditors.SimpleButton btn = sender as DevExpress.XtraEditors.SimpleButton;
            if (btn.Tag != null)
                this.DialogResult = (DialogResult)btn.Tag;

            Close();
        }

        private void ultraToolbarsManager1_ToolClick(object sender, ToolClickEventArgs e)
        {
            // Keys match the ButtonTool keys created in InitializeComponent and the keys in
            // _customRes.
            string key = (e.Tool as ButtonTool).Key;
            switch (key)
            {
                case "ubtnPrint":
                    // Prints the rich text box through DogPrint; the using block disposes it after
                    // printing.
                    using (DogPrint dp = new DogPrint(this.rtbText))
                    {
                        dp.Print();
                    }
                    break;
                case "ubtnSave":
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "Документ Word (*.rtf)|*.rtf";
                    if (!string.IsNullOrEmpty(_SaveFileName))
                    {
                        // The save name wins when set; otherwise the name is "pf" plus
                        // _CurrentYear, which is "pf0.rtf" for factories that never set the year.
                        dlg.FileName = _SaveFileName + ".rtf";
                    }
                    else
                    {
                        dlg.FileName = "pf" + _CurrentYear.ToString() + ".rtf";
                    }
                    DialogResult dr = dlg.ShowDialog();
                    if (dr == DialogResult.OK)
                    {
                        // SaveFile with only a path writes RTF format, matching the dialog filter.
                        this.rtbText.SaveFile(dlg.FileName);
                    }
                    break;
                case "ubtnExportWord":
                    // для того щоб одинакового результату File/Print і ExportToWord в Viewer-і завантажувався не save.rtf, а temp.rtf з однієї директорії
                    string avFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "zvit9\\pfuExWord.rtf");
                    // Creates the folder under LocalApplicationData on first use, so the save
                    // below has somewhere to write.
                    string dir = Path.GetDirectoryName(avFile);
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                    try
                    {
                        this.rtbText.SaveFile(avFile);
                        // Opens the file with the program the system associates with .rtf. Every
                        // export writes to the same fixed file.
                        System.Diagnostics.Process.Start(avFile);
                    }
                    catch (IOException)
                    {
                        // An IOException, for example when the file is still open elsewhere, is
                        // reported in a message box instead of failing the click.
                        MsgBox.Show("При спробі відкриття файлу сталася помилка: файл зайнятий іншим процесом",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Hand);
                    }
                    break;
            }
        }

        private void FormTextPrm_Load(object sender, EventArgs e)
        {
            // Чтобы появиться после закрытия формы окна ожидания
            if (Globals.MainWindow != null && Globals.MainForm != null &&
                !Globals.MainForm.Disposing && !Globals.MainForm.IsDisposed)
            {
                // Shown only when the main window and form exist and are not being disposed.
                _waitScreenObject = Globals.MainWindow.ShowWaitScreen();
            }

            // The button panel is shown when any fixed button is visible or variants exist;
            // SendToBack keeps it at the bottom of the docking order.
            if (this.bt1.Visible || this.bt2.Visible || this.bt3.Visible ||
                this._VarAnswers != null)
            {
                panel1.Show();
                panel1.SendToBack();
            }
            else
            {
                panel1.Hide();
            }

            if (_VarAnswers != null)
            {
                int marginRightInterval = DPIUtil.RD(20);
                int btnWidth = DPIUtil.RD(170);
                // Right-aligns the row of generated buttons. If RD returned 170 and 20 on a
                // 705-wide panel with three variants, left = 705 − 3×190 = 135, giving buttons at
                // 135, 325 and 515.
                int left = this.FormTextPrm_Fill_Panel.Width - (_VarAnswers.Length * (btnWidth + marginRightInterval));
                int top = this.bt1.Location.Y;
                int i = 0;
                
                // Скрыть родительские кнопки
                foreach (Control bt in new Control[] { bt1, bt2, bt3 })
                {
                    bt.Visible = false;
                }

                foreach (string cs in _VarAnswers)
                {
                    DevExpress.XtraEditors.SimpleButton btnChild = new DevExpress.XtraEditors.SimpleButton();
                    panel1.Controls.Add(btnChild);
                    btnChild.Size = new Size(btnWidth, this.bt1.Height);
                    // The index in Tag is what c_Click stores in _VarAnswerNum and what
                    // SetAnswersButtonEnable matches.
                    btnChild.Tag = i++;
                    btnChild.Location = new Point(left, top);
                    btnChild.Text = cs;
                    btnChild.BringToFront();
                    // Динамическое позиционирование по низу и правой стороне
                    btnChild.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;

                    // Обработчик клика
                    AddClickHandler(btnChild);
                    left = left + (btnWidth + marginRightInterval);
                }
            }

            // Runs last so the action sees the finished layout, including generated buttons.
            _LoadAfterAction?.Invoke(this);
        }

        private void timerBtnYes_Tick(object sender, EventArgs e)
        {
            if (this.bt2.Visible) {
                // The click fires on the tick where the count reaches zero. The label then shows
                // "Yes_" followed by the count, so it reads "_0" at the moment of closing.
                _countDown--;
                if (_countDown == 0)
                {
                    timerBtnYes.Stop();
                    bt_Click(bt2, null);
                }

                this.bt2.Text = Resource.MsgBoxYes + "_" + _countDown.ToString();
            }
        }

        /// <summary>
        /// Pairs with the ShowWaitScreen call in Load; clearing the field keeps HideWait from
        /// running twice for the same handle.
        /// </summary>
        private void FormTextPrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_waitScreenObject != null)
            {
                Globals.MainWindow.HideWait(_waitScreenObject);
                _waitScreenObject = null;
            }
        }

        protected override void Dispose(bool disposing) {
            // components owns tbManager and the timer, so disposing it releases both.
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager tbManager;
        private System.Windows.Forms.Panel FormTextPrm_Fill_Panel;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormTextPrm_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormTextPrm_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormTextPrm_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormTextPrm_Toolbars_Dock_Area_Bottom;
        /// <summary>
        /// Read-only box in Courier New 10 pt with a Cyrillic charset, filling the area above
        /// panel1.
        /// </summary>
        private System.Windows.Forms.RichTextBox rtbText;
        /// <summary>
        /// Ticks every 1000 ms while started; only ShowFromMainThread with runTimer and CallTimer
        /// start it.
        /// </summary>
        private System.Windows.Forms.Timer timerBtnYes;
        /// <summary>
        /// Docked at the bottom and hidden by default; the constructor and Load decide its
        /// visibility.
        /// </summary>
        private System.Windows.Forms.Panel panel1;
        private DevExpress.XtraEditors.SimpleButton bt1;
        private DevExpress.XtraEditors.SimpleButton bt3;
        private DevExpress.XtraEditors.SimpleButton bt2;
        /// <summary>
        /// Designer layout: one toolbar with Print, Save and Export to Word tools wired to
        /// ultraToolbarsManager1_ToolClick, the fill panel with text box and button panel, and the
        /// Load and FormClosed handlers.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinToolbars.UltraToolbar FormTextPrm_Toolbars_Dock_Area_Left_Toolbars0 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("utbManager");
            Infragistics.Win.UltraWinToolbars.ButtonTool btnPrint = new Infragistics.Win.UltraWinToolbars.ButtonTool("ubtnPrint");
            Infragistics.Win.UltraWinToolbars.ButtonTool btnSave = new Infragistics.Win.UltraWinToolbars.ButtonTool("ubtnSave");
            Infragistics.Win.UltraWinToolbars.ButtonTool btnExportWord = new Infragistics.Win.UltraWinToolbars.ButtonTool("ubtnExportWord");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonToolImage1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ubtnPrint");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonToolImage2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ubtnSave");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonToolImage3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ubtnExportWord");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZvitClientInterface.FormTextPrm));
            this.FormTextPrm_Fill_Panel = new System.Windows.Forms.Panel();
            this.rtbText = new System.Windows.Forms.RichTextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.bt1 = new DevExpress.XtraEditors.SimpleButton();
            this.bt3 = new DevExpress.XtraEditors.SimpleButton();
            this.bt2 = new DevExpress.XtraEditors.SimpleButton();
            this._FormTextPrm_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.tbManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._FormTextPrm_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormTextPrm_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormTextPrm_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.timerBtnYes = new System.Windows.Forms.Timer(this.components);
            this.FormTextPrm_Fill_Panel.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbManager)).BeginInit();
            this.SuspendLayout();
            // 
            // FormTextPrm_Fill_Panel
            // 
            this.FormTextPrm_Fill_Panel.Controls.Add(this.rtbText);
            this.FormTextPrm_Fill_Panel.Controls.Add(this.panel1);
            this.FormTextPrm_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormTextPrm_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FormTextPrm_Fill_Panel.Location = new System.Drawing.Point(2, 37);
            this.FormTextPrm_Fill_Panel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.FormTextPrm_Fill_Panel.Name = "FormTextPrm_Fill_Panel";
            this.FormTextPrm_Fill_Panel.Size = new System.Drawing.Size(705, 339);
            this.FormTextPrm_Fill_Panel.TabIndex = 0;
            // 
            // rtbText
            // 
            this.rtbText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbText.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rtbText.Location = new System.Drawing.Point(0, 0);
            this.rtbText.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.rtbText.Name = "rtbText";
            this.rtbText.ReadOnly = true;
            this.rtbText.Size = new System.Drawing.Size(705, 287);
            this.rtbText.TabIndex = 0;
            this.rtbText.Text = "";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.bt1);
            this.panel1.Controls.Add(this.bt3);
            this.panel1.Controls.Add(this.bt2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 287);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(705, 52);
            this.panel1.TabIndex = 8;
            this.panel1.Visible = false;
            // 
            // bt1
            // 
            this.bt1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bt1.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.bt1.Appearance.Options.UseFont = true;
            this.bt1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bt1.Location = new System.Drawing.Point(427, 16);
            this.bt1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.bt1.Name = "bt1";
            this.bt1.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.True;
            this.bt1.Size = new System.Drawing.Size(88, 23);
            this.bt1.TabIndex = 5;
            // 
            // bt3
            // 
            this.bt3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bt3.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.bt3.Appearance.Options.UseFont = true;
            this.bt3.AutoWidthInLayoutControl = true;
            this.bt3.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bt3.Location = new System.Drawing.Point(616, 16);
            this.bt3.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.bt3.Name = "bt3";
            this.bt3.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.True;
            this.bt3.Size = new System.Drawing.Size(88, 23);
            this.bt3.TabIndex = 7;
            // 
            // bt2
            // 
            this.bt2.AllowFocus = false;
            this.bt2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bt2.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.bt2.Appearance.Options.UseFont = true;
            this.bt2.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bt2.Location = new System.Drawing.Point(522, 16);
            this.bt2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.bt2.Name = "bt2";
            this.bt2.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.True;
            this.bt2.Size = new System.Drawing.Size(88, 23);
            this.bt2.TabIndex = 6;
            // 
            // _FormTextPrm_Toolbars_Dock_Area_Left
            // 
            this._FormTextPrm_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormTextPrm_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.White;
            this._FormTextPrm_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormTextPrm_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this._FormTextPrm_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(2, 37);
            this._FormTextPrm_Toolbars_Dock_Area_Left.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._FormTextPrm_Toolbars_Dock_Area_Left.Name = "_FormTextPrm_Toolbars_Dock_Area_Left";
            this._FormTextPrm_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 339);
            this._FormTextPrm_Toolbars_Dock_Area_Left.ToolbarsManager = this.tbManager;
            // 
            // tbManager
            // 
            this.tbManager.DesignerFlags = 1;
            this.tbManager.DockWithinContainer = this;
            this.tbManager.DockWithinContainerBaseType = typeof(System.Windows.Forms.Form);
            this.tbManager.ImageSizeSmall = new System.Drawing.Size(24, 24);
            this.tbManager.LockToolbars = true;
            this.tbManager.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.tbManager.ShowFullMenusDelay = 500;
            this.tbManager.ShowQuickCustomizeButton = false;
            FormTextPrm_Toolbars_Dock_Area_Left_Toolbars0.DockedColumn = 0;
            FormTextPrm_Toolbars_Dock_Area_Left_Toolbars0.DockedRow = 0;
            FormTextPrm_Toolbars_Dock_Area_Left_Toolbars0.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            btnPrint,
            btnSave,
            btnExportWord});
            FormTextPrm_Toolbars_Dock_Area_Left_Toolbars0.Text = "utbManager";
            this.tbManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            FormTextPrm_Toolbars_Dock_Area_Left_Toolbars0});
            this.tbManager.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            buttonToolImage1.SharedProps.Caption = "Друк";
            buttonToolImage2.SharedProps.Caption = "Зберегти";
            buttonToolImage3.SharedProps.Caption = "Експорт в Word";
            this.tbManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonToolImage1,
            buttonToolImage2,
            buttonToolImage3});
            this.tbManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManager1_ToolClick);
            // 
            // _FormTextPrm_Toolbars_Dock_Area_Right
            // 
            this._FormTextPrm_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormTextPrm_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.White;
            this._FormTextPrm_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormTextPrm_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this._FormTextPrm_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(707, 37);
            this._FormTextPrm_Toolbars_Dock_Area_Right.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._FormTextPrm_Toolbars_Dock_Area_Right.Name = "_FormTextPrm_Toolbars_Dock_Area_Right";
            this._FormTextPrm_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 339);
            this._FormTextPrm_Toolbars_Dock_Area_Right.ToolbarsManager = this.tbManager;
            // 
            // _FormTextPrm_Toolbars_Dock_Area_Top
            // 
            this._FormTextPrm_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormTextPrm_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.White;
            this._FormTextPrm_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormTextPrm_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this._FormTextPrm_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(2, 2);
            this._FormTextPrm_Toolbars_Dock_Area_Top.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._FormTextPrm_Toolbars_Dock_Area_Top.Name = "_FormTextPrm_Toolbars_Dock_Area_Top";
            this._FormTextPrm_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(705, 35);
            this._FormTextPrm_Toolbars_Dock_Area_Top.ToolbarsManager = this.tbManager;
            // 
            // _FormTextPrm_Toolbars_Dock_Area_Bottom
            // 
            this._FormTextPrm_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormTextPrm_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.White;
            this._FormTextPrm_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormTextPrm_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this._FormTextPrm_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(2, 376);
            this._FormTextPrm_Toolbars_Dock_Area_Bottom.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this._FormTextPrm_Toolbars_Dock_Area_Bottom.Name = "_FormTextPrm_Toolbars_Dock_Area_Bottom";
            this._FormTextPrm_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(705, 0);
            this._FormTextPrm_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.tbManager;
            // 
            // timerBtnYes
            // 
            this.timerBtnYes.Interval = 1000;
            this.timerBtnYes.Tick += new System.EventHandler(this.timerBtnYes_Tick);
            // 
            // FormTextPrm
            // 
            this.AcceptButton = this.bt1;
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(709, 378);
            this.Controls.Add(this.FormTextPrm_Fill_Panel);
            this.Controls.Add(this._FormTextPrm_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormTextPrm_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormTextPrm_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this._FormTextPrm_Toolbars_Dock_Area_Top);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("FormTextPrm.IconOptions.Icon")));
            this.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "FormTextPrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormTextPrm_FormClosed);
            this.Load += new System.EventHandler(this.FormTextPrm_Load);
            this.FormTextPrm_Fill_Panel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tbManager)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion Windows Form Designer generated code


        /// <summary>
        /// Класс для настройки показа формы для остальных пространств имен.
        /// </summary>
        public class FormTextShowConfig
        {
            /// <summary>
            /// Default constructor
            /// </summary>
            public FormTextShowConfig()
            {
                // Defaults the report year to the current calendar year.
                this.CurrentYear = DateTime.Today.Year;
            }

            /// <summary>
            /// Тайтл формы
            /// </summary>
            public string Caption { get; set; }

            /// <summary>
            /// Отчетный год.
            /// </summary>
            public int CurrentYear { get; set; }
            /// <summary>
            /// Наименование фала для сохранения по умолчанию.
            /// </summary>
            public string SaveFileName { get; set; }

            /// <summary>
            /// Текст
            /// </summary>
            public string Text { get; set; }

            /// <summary>
            /// Список элементов с разным расцветом
            /// </summary>
            public List<ReportText> TextList { get; set; }

            /// <summary>
            /// Кнопки для ответа.
            /// </summary>
            public string[] VariantsAnswer { get; set; }

            /// <summary>
            /// Лямбда выражение для ответа кнопки
            /// </summary>
            public Func<FormTextPrm, int, DialogResult> VarAnswerFunc { get; set; }

            /// <summary>
            /// Лямбда выражение для доп настроек после загрузки формы
            /// </summary>
            public Action<FormTextPrm> LoadAfterAction { get; set; }
        }
    }
}
