/*
 * Builds and shows a modal message dialog with an optional icon, wrapped text and a row of
 * buttons, all sized from the screen DPI, and returns the DialogResult of the button that closed
 * it. The static Show and SafeMsgBox overloads lead to ShowMsgBox. ShowMsgBox moves the call onto
 * the main form's thread through Invoke when needed, creates a fresh instance and calls SafeShow.
 * SafeShow runs Init and then ShowDialog, owned by the main form under its wait screen when that
 * form is alive. Init must run once per instance before showing, because it creates the panels and
 * buttons that pnlBtn_SizeChanged and OnLoad work with. An optional timer closes the dialog, and
 * an optional "don't show again" check box is stored through UserConfig under the key DONTSHOWMSG.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using ZvitClientInterface.Client;
using ZvitInterface;

namespace ZvitClientInterface
{
	public class MsgBox : FormZBase
	{
		/// <summary>Крок між кнопками</summary>
		private const int Step = 8;
		/// <summary>
		/// Button size in pixels at 96 DPI; Init and AddButtons multiply it by dpiX/96, so at 144
		/// DPI a button is 127 by 36.
		/// </summary>
		private const int ButtonWidth = 85;
		private const int ButtonHeight = 24;
		private PictureEdit _pbIcon;
		private LabelControl _lblText;
		/// <summary>
		/// Created only when the measured form does not fit the working area; it then hosts the
		/// label with scroll bars.
		/// </summary>
		private Panel _pnlText;
		/// <summary>Панель, на якій ростануються кнопки</summary>
		private Panel _pnlBtn;
		/// <summary>Спочатку вибрана кнопка</summary>
		private Control _initialSelected;
		/// <summary>
		/// Exists only when Init is called with dontShowAgain set; ShowMsgBox reads its Checked
		/// state after the dialog has closed.
		/// </summary>
		private CheckEdit ChkDontShowAgain;

		/// <summary>
		/// Lets the owner-aware Show overload run its work on the main form's thread through
		/// Control.Invoke.
		/// </summary>
		public delegate DialogResult SafeShowDialogDelegate();

		// Симв. переносу не враховується
		private const int LINE_LIMIT = 78;

		/// <summary>
		/// Escape sets DialogResult to Cancel, which closes a modal form. Init sets KeyPreview, so
		/// the form sees the key even while a button has focus.
		/// </summary>
		public MsgBox()
		{
			KeyDown += (sender, e) =>
			{
				if (e.KeyCode == Keys.Escape)
					DialogResult = DialogResult.Cancel;
			};
		}

		/// <summary>
		/// Builds the whole layout at once, using the program name as caption, the first button as
		/// default and no timeout.
		/// </summary>
		public MsgBox(string text, MessageBoxButtons buttons, MessageBoxIcon icon) : this()
		{
			Init(text, PrgName, buttons, icon, MessageBoxDefaultButton.Button1, null);
		}

		/// <summary>
		/// Removes the size handler added in Init before the base class disposes the controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// ReSharper disable once DelegateSubtraction
			_pnlBtn.SizeChanged -= pnlBtn_SizeChanged;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Ініціалізація властивостей
		/// </summary>
		/// <param name="text">Текст повідомлення</param>
		/// <param name="caption">Заголовок вікна</param>
		/// <param name="buttons">Набір кнопок</param>
		/// <param name="icon">Іконка</param>
		/// <param name="timeout"></param>
		private void Init(string text, string caption,
		                  MessageBoxButtons buttons, MessageBoxIcon icon,
		                  MessageBoxDefaultButton defButton, int? timeout, bool dontShowAgain = false, string dontShowAgainId = null)
		{
			// Paired with ResumeLayout(false) near the end, so docking and table layout are not
			// recalculated after every control is added.
			SuspendLayout();
			float dpiX;
			// DPI is read once from a short-lived Graphics; every pixel constant below is scaled
			// by dpiX/96.
			using (var graphic = CreateGraphics())
			{
				dpiX = graphic.DpiX;
			}
			StartPosition = FormStartPosition.CenterScreen;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			KeyPreview = true;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			// Example: at 120 DPI scale is 1.25, so step is 10 and buttons are 106 by 30.
			float scale = dpiX / 96;
			int step = (int)(Step * scale);
			int buttonWidth = (int)(ButtonWidth * scale);
			int buttonHeight = (int)(ButtonHeight * scale);
			// Only the width floor scales with DPI; the height floor stays at 25 pixels.
			MinimumSize = new Size((int)(250 * scale), 25);
			// Встановити поля форми
			Padding = new Padding(step);

			//////////////////////////////////////////////////
			// Добавити панель для знопок
			_pnlBtn = new Panel
			          	{
			          		Height = buttonHeight + step,
			          		Dock = DockStyle.Bottom
			          	};
			// Recentres the buttons whenever the docked panel changes width, including when the
			// form is first sized.
			_pnlBtn.SizeChanged += pnlBtn_SizeChanged;
			//////////////////////////////////////////////////

			_pbIcon = new PictureEdit
			          	{
			          		Width = 0,
			          		Height = 0,
			          		Dock = DockStyle.Left,
			          		BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder
			          	};
			_pbIcon.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
			_pbIcon.Properties.PictureAlignment = ContentAlignment.MiddleCenter;
			_pbIcon.Properties.Padding = new Padding(0);

			// ReSharper disable LocalizableElement
			_lblText = new LabelControl
			           	{
			           		Dock = DockStyle.Fill,
			           		Text = WbText(text),
			           		AllowHtmlString = HasHtmlLink(text)
			           	};
			_lblText.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			_lblText.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
			_lblText.Appearance.Font = new Font("Verdana", 9.0f);
			_lblText.AutoSizeMode = LabelAutoSizeMode.Vertical;
			_lblText.Padding = new Padding(0, 0, 0, 0);
			// Link clicks open the target through the shell.
			_lblText.HyperlinkClick += lblText_HyperlinkClick;

			// Fixed gap of one step between the icon column and the text column.
			var panelSpace = new Label
			{
				AutoSize = false,
				Dock = DockStyle.Left,
				Width = step
			};

			// Three columns: icon, spacer and text. The text column takes the remaining width.
			var tableLayout = new TableLayoutPanel
			{
				Width = 0,
				Height = 0,
				Dock = DockStyle.Fill,
				ColumnCount = 3,
				RowCount = 1,
				AutoSize = true
			};
			// ReSharper restore LocalizableElement

			SetIcon(icon, dpiX);

			tableLayout.Controls.Add(_pbIcon, 0, 0);
			tableLayout.Controls.Add(panelSpace, 1, 0);
			tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, _pbIcon.Width));
			tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, step));
			tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0f));

			tableLayout.SetCellPosition(_pbIcon, new TableLayoutPanelCellPosition(0, 0));
			// The label's cell is set here, but the label itself is added later, either straight
			// into the cell or inside the scrolling panel.
			tableLayout.SetCellPosition(_lblText, new TableLayoutPanelCellPosition(2, 0));
			tableLayout.Padding = new Padding(0);
			tableLayout.Margin = new Padding(0);

			Controls.Add(tableLayout);
			Controls.Add(_pnlBtn);

			Size ideal = new Size();
			// The returned count feeds the minimum width calculation below.
			int buttonCount = AddButtons(buttons, defButton, dpiX);
			
			if (dontShowAgain)
			{
				// Anchored bottom-left inside the button panel. pnlBtn_SizeChanged moves only
				// SimpleButton controls, so the check box keeps its left position.
				ChkDontShowAgain = new CheckEdit
				{
					Name = "chkDontShowAgain",
					Text = "Не показувати знову",
					Left = step,
					Top = step,
					Anchor = AnchorStyles.Bottom | AnchorStyles.Left,
					Font = new Font("Verdana", 9.0f)
				};
				ChkDontShowAgain.Properties.AutoWidth = true;

				var config = UserConfig.GetConfig(dontShowAgainId);

				if (config != null && config.ContainsKey("DONTSHOWMSG"))
				{
					// Only the exact string "true" restores a checked state; a missing config or
					// key leaves the box unchecked.
					ChkDontShowAgain.Checked = config["DONTSHOWMSG"] == "true";
				}

				_pnlBtn.Controls.Add(ChkDontShowAgain);
			}

			Size textSize;
			using (CreateGraphics())
			{
				// Wrap width is the smaller of 1024 and the working width minus 200. A 1366-pixel
				// area gives 1024; a 1000-pixel area gives 800.
				int scrW = Math.Min(Screen.PrimaryScreen.WorkingArea.Width - 200, 1024);
				// Tags are stripped before measuring, so link markup does not widen or heighten
				// the measured block.
				textSize = TextRenderer.MeasureText(GetMeasureText(_lblText.Text), _lblText.Appearance.Font,
				                                 new Size(scrW, 0),
				                                 TextFormatFlags.WordBreak);
			}
			
			textSize = new Size(textSize.Width + step, textSize.Height + step);
			// The width is the larger of the icon-plus-text row and the button row, plus the form
			// padding. At 96 DPI, three buttons need 3*85 + 8*2 + 16 = 287, so the client width is
			// at least 303.
			ideal.Width = Math.Max(_pbIcon.Width + panelSpace.Width + step + textSize.Width,
			                       (buttonCount*buttonWidth) + (step*(buttonCount - 1)) + (2*step)) + Padding.Left +
			              Padding.Right;
			// A shown icon reserves 20% extra height; a 48-pixel icon counts as 57. A hidden icon
			// counts as 0.
			ideal.Height = Math.Max(_pbIcon.Height == 0 ? 0 : (int) (_pbIcon.Height*1.2), textSize.Height) +
			               _pnlBtn.Height + Padding.Top + Padding.Bottom;

			ClientSize = ideal;

			// Узгодження розмірів і розташування форми
			// з максимально можливою областю робочого столу
			Rectangle workingArea = Screen.GetWorkingArea(this);
			// If the form is taller than half the working area or wider than the whole of it, the
			// label is given its measured size and moved into a scrolling panel.
			if (workingArea.Height/2 < Height || workingArea.Width < Width)
			{
				_pnlText = new Panel {Dock = DockStyle.Fill, AutoScroll = true};
				tableLayout.Controls.Add(_pnlText, 2, 0);
				_lblText.Dock = DockStyle.None;
				_lblText.Height = textSize.Height;
				_lblText.Width = textSize.Width;
				_lblText.AutoSize = false;
				_pnlText.Controls.Add(_lblText);
				_pnlText.BringToFront();
				_lblText.BringToFront();
				_lblText.Left = 0;
				_lblText.Top = 0;

				if (workingArea.Height/2 < Height)
				{
					// Форма надто висока ==> 
					// зменшуємо її, вирівнюємо по нижньому краю робочого стола
					// та показуємо вертикальну полосу прокрутки
					Height = workingArea.Height/2;
					// The shortened form is moved so its bottom edge sits on the working area's
					// bottom edge.
					Location = new Point(Location.X, workingArea.Bottom - Size.Height);
#pragma warning disable 618
					// ReSharper disable RedundantAssignment
					_pnlText.AutoScroll = false;
					// AutoScroll is switched off while the horizontal bar is disabled and hidden,
					// then switched back on, so only vertical scrolling remains.
					_pnlText.HorizontalScroll.Maximum = 0;
					_pnlText.HorizontalScroll.Enabled = false;
					_pnlText.HorizontalScroll.Visible = false;
					_pnlText.AutoScroll = true;
					// ReSharper restore RedundantAssignment
#pragma warning restore 618
				}
				if (workingArea.Width < Width)
				{
					// Форма надто широка ==> 
					// вирівнюємо її по нижньому краю робочого стола
					// та показуємо горизонтальну полосу прокрутки
					Width = workingArea.Width - 100;
					// The narrowed form is 100 pixels narrower than the working area and is placed
					// in its bottom-right corner.
					Location = new Point(workingArea.Right - Size.Width, workingArea.Bottom - Size.Height);
#pragma warning disable 618
					// ReSharper disable RedundantAssignment
					_pnlText.AutoScroll = false;
					_pnlText.HorizontalScroll.Maximum = 100;
					_pnlText.HorizontalScroll.Enabled = true;
					_pnlText.HorizontalScroll.Visible = true;
					_pnlText.AutoScroll = true;
					// ReSharper restore RedundantAssignment
#pragma warning restore 618
				}
			}
			else
			{
				// When the form fits, the label fills the text cell directly.
				_lblText.Dock = DockStyle.Fill;
				tableLayout.Controls.Add(_lblText, 2, 0);
			}
			ResumeLayout(false);

			// An empty or null caption falls back to the program name.
			Text = string.IsNullOrEmpty(caption) ? PrgName : caption;

			if (timeout != null)
			{
				// One-shot timer; the interval is in milliseconds. Elapsed fires on a pool thread,
				// so timer_Elapsed sends Close back through Invoke.
				var timer = new System.Timers.Timer(timeout.Value) {AutoReset = false};
				timer.Elapsed += timer_Elapsed;
				timer.Enabled = true;
			}

			// Applies only when the panel holds exactly one control and it is a button, meaning a
			// single button with no check box. That button is centred explicitly.
			if (_pnlBtn.Controls.Count == 1 && _pnlBtn.Controls[0] is SimpleButton)
			{
				var btn = (SimpleButton) _pnlBtn.Controls[0];
				btn.Left = (_pnlBtn.ClientSize.Width - btn.Width)/2;
			}

			// Forces a repaint of any invalidated areas before the dialog is shown.
			Update();
		}

		private void lblText_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
		{
			try
			{
				// An empty link is ignored, and any failure to start the target is swallowed so a
				// click never throws out of the dialog.
				if (e == null || string.IsNullOrWhiteSpace(e.Link))
					return;
				Process.Start(new ProcessStartInfo(e.Link) {UseShellExecute = true});
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Рахує розташування кнопок на панелі
		/// </summary>
		private void pnlBtn_SizeChanged(object sender, EventArgs e)
		{
			List<SimpleButton> btns = new List<SimpleButton>();
			int totalWidth = 0;
			// The step is rescaled from the constant on every call, so repeated resizes do not
			// compound the scaling.
			int step = Step;

			foreach (Control x in _pnlBtn.Controls)
			{
				SimpleButton btn = x as SimpleButton;
				if (btn == null)
					continue;
				btns.Add(btn);
				totalWidth += btn.Width;
			}

			// Nothing to arrange when the panel holds no buttons, for example only the check box.
			if (btns.Count == 0)
				return;

			using (Graphics graphic = CreateGraphics())
			{
				step = (int)(step * graphic.DpiX / 96f);
			}

			// Centres the group. A 303-pixel panel with two 85-pixel buttons and an 8-pixel step
			// gives (303-170-8)/2 = 62, so the buttons sit at 62 and 155.
			int left = (_pnlBtn.ClientSize.Width - totalWidth - step * (btns.Count - 1)) / 2;

			foreach (SimpleButton btn in btns)
			{
				btn.Left = left;
				left += btn.Width + step;
			}
		}

		/// <summary>
		/// Підставити переноси в довгі рядки
		/// </summary>
		private static string WbText(string text)
		{
			// Null or empty text is returned as is; text containing a link is never split by hand.
			if (string.IsNullOrEmpty(text))
				return text;
			if (HasHtmlLink(text))
				return text;
			StringBuilder sb = new StringBuilder();
			int line = 0;
			int i = 0;
			while (i < text.Length)
			{
				char c = text[i];
				// Once the current line holds LINE_LIMIT characters, the break is made at the next
				// character depending on its kind. A break character is replaced by, or paired
				// with, a newline. A word character moves the whole word to the next line. Any
				// other character gets a newline before it.
				if (line >= LINE_LIMIT)
				{
					if (IsBreakChar(c))
					{
						AppendBreak(sb, c);
						line = 0;
						i++;
						continue;
					}
					if (IsWordChar(c))
					{
						// Finds where the current word starts and ends. The word's letters already
						// appended are removed from the builder, and the whole word is rewritten
						// after the newline. Example: if "exa" of "example" ends a full line,
						// "exa" is removed and "example" starts the next line, leaving the line
						// count at 7.
						int ws = i;
						while (ws > 0 && IsWordChar(text[ws - 1]))
							ws--;
						int we = i;
						while (we < text.Length && IsWordChar(text[we]))
							we++;
						int remove = i - ws;
						if (remove > 0)
						{
							sb.Length -= remove;
							line -= remove;
						}
						sb.Append("\n");
						line = 0;
						i = ws;
						while (i < we)
						{
							sb.Append(text[i]);
							line++;
							i++;
						}
						continue;
					}
					else
					{
						sb.Append("\n");
						line = 0;
					}
				}

				// An explicit line break in the input restarts the count.
				if (c == '\n' || c == '\r')
					line = 0;

				sb.Append(c);
				line++;
				i++;
			}
			return sb.ToString();
		}

		private static bool HasHtmlLink(string text)
		{
			// Case-insensitive check; any occurrence of "<href=" marks the text as HTML.
			return text != null && text.IndexOf("<href=", StringComparison.OrdinalIgnoreCase) >= 0;
		}

		private static string GetMeasureText(string text)
		{
			if (!HasHtmlLink(text))
				return text;

			StringBuilder result = new StringBuilder();
			int i = 0;
			while (i < text.Length)
			{
				if (text[i] == '<')
				{
					int end = text.IndexOf('>', i);
					if (end >= i)
					{
						i = end + 1;
						continue;
					}
				}
				result.Append(text[i]);
				i++;
			}
			return result.ToString();
		}

		private static bool IsWordChar(char c)
		{
			// Apostrophes and underscores count as part of a word, so contractions and identifiers
			// are not split.
			return Char.IsLetterOrDigit(c) || c == '_' || c == '\'' || c == '’';
		}

		private static bool IsBreakChar(char c)
		{
			// Every character at or below a space counts as a break, including tabs and newlines.
			return (c <= ' ') || c == '.' || c == ',' || c == ':' || c == '(' || c == ')' ||
			       c == '[' || c == ']' || c == '{' || c == '}' || c == '!' || c == '?';
		}

		private static void AppendBreak(StringBuilder sb, char c)
		{
			// Whitespace becomes a newline. Closing punctuation stays at the end of the current
			// line. Opening brackets move to the start of the next line.
			if (c <= ' ')
				sb.Append("\n");
			else if (c == '.' || c == ',' || c == ':' || c == ')' || c == ']' || c == '}' ||
			         c == '!' || c == '?')
			{
				sb.Append(c);
				sb.Append("\n");
			}
			else if (c == '(' || c == '[' || c == '{')
			{
				sb.Append("\n");
				sb.Append(c);
			}
		}

		/// <summary>
		/// Додати необхідні кнопки
		/// </summary>
		/// <param name="buttons">тип кнопок</param>
		/// <param name="defButton">Кнопка, яка стоїть по замовчанню</param>
		/// <param name="dpiX"></param>
		/// <returns></returns>
		private int AddButtons(MessageBoxButtons buttons, MessageBoxDefaultButton defButton, float dpiX)
		{
			string[] txt;
			DialogResult[] res;
			// Captions come from resources and results are listed in the same order, so index
			// resId pairs them. Any other button set throws.
			switch (buttons)
			{
				case MessageBoxButtons.OK:
				{
					// ReSharper disable LocalizableElement
					txt = new[] {ZvitClientInterface.Properties.Resource.MsgBoxOK};
					res = new[] {DialogResult.OK};
					break;
				}
				case MessageBoxButtons.OKCancel:
				{
					txt = new[] {ZvitClientInterface.Properties.Resource.MsgBoxOK, ZvitClientInterface.Properties.Resource.MsgBoxCancel};
					res = new[] {DialogResult.OK, DialogResult.Cancel};
					break;
				}
				case MessageBoxButtons.AbortRetryIgnore:
				{
					txt = new[] {ZvitClientInterface.Properties.Resource.MsgBoxAbort, ZvitClientInterface.Properties.Resource.MsgBoxRetry, ZvitClientInterface.Properties.Resource.MsgBoxIgnore};
					res = new[] {DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore};
					break;
				}
				case MessageBoxButtons.YesNoCancel:
				{
					txt = new[] {ZvitClientInterface.Properties.Resource.MsgBoxYes, ZvitClientInterface.Properties.Resource.MsgBoxNo, ZvitClientInterface.Properties.Resource.MsgBoxCancel};
					res = new[] {DialogResult.Yes, DialogResult.No, DialogResult.Cancel};
					break;
				}
				case MessageBoxButtons.YesNo:
				{
					txt = new[] {ZvitClientInterface.Properties.Resource.MsgBoxYes, ZvitClientInterface.Properties.Resource.MsgBoxNo};
					res = new[] {DialogResult.Yes, DialogResult.No};
					break;
				}
				case MessageBoxButtons.RetryCancel:
				{
					txt = new[] {ZvitClientInterface.Properties.Resource.MsgBoxRetry, ZvitClientInterface.Properties.Resource.MsgBoxCancel};
					res = new[] {DialogResult.Retry, DialogResult.Cancel};
					break;
				}
					// ReSharper restore LocalizableElement
				default:
				{
					throw new Exception("Unknown button!");
				}
			}
			int resId = 0;
			foreach (string caption in txt)
			{
				var btn = new SimpleButton();
				int buttonWidth = (int)(ButtonWidth * dpiX / 96f);
				int buttonHeight = (int)(ButtonHeight * dpiX / 96f);
				int step = (int)(Step * dpiX / 96f);

				btn.Appearance.TextOptions.VAlignment = VertAlignment.Center;
				btn.Font = new System.Drawing.Font("Arial", 9.75f);
				btn.Top = step;
				btn.Left = 0;
				btn.Text = caption;
				btn.DialogResult = res[resId++];
				// Button1 matches by result (OK or Yes), while Button2 and Button3 match by
				// position using resId after its increment. For YesNoCancel with Button3, Cancel
				// is selected.
				if (defButton == MessageBoxDefaultButton.Button1 &&
					(btn.DialogResult == DialogResult.OK || btn.DialogResult == DialogResult.Yes))
				{
					_initialSelected = btn;
				}
				else if (defButton == MessageBoxDefaultButton.Button2 && resId == 2)
				{
					_initialSelected = btn;
				}
				else if (defButton == MessageBoxDefaultButton.Button3 && resId == 3)
				{
					_initialSelected = btn;
				}
				// Cancel and No buttons get a separate style when the interop mode is anything
				// other than Primary.
				if (Globals.InteropMode != PrgInteropMode.Primary)
				{
					if (btn.DialogResult == DialogResult.Cancel || btn.DialogResult == DialogResult.No)
					{
						Common.UI.CustomControls.SetButtonsStyle(new SimpleButton[] { btn });
					}
				}
				btn.Width = buttonWidth;
				btn.Height = buttonHeight;
				_pnlBtn.Controls.Add(btn);
			}

			return txt.Length;
		}

		protected override void OnLoad(EventArgs e)
		{
			// Turning TopMost on and straight off brings the window to the front without keeping
			// it above other windows.
			this.TopMost = true;
			this.TopMost = false;

			// Focuses the default button chosen in AddButtons.
			ActiveControl = _initialSelected;
			base.OnLoad(e);

			// у сукупності з TopMost = true; 
			// для коректного відображення та перекресленого вікна з кнопкою закриття
			var h = Handle; 
			// Reading Handle creates it if needed; the window is then made foreground and focused
			// through the WinApi wrapper.
			if (Handle != IntPtr.Zero)
			{
				DMF.Common.WinApi.SetForegroundWindow(Handle); 
				DMF.Common.WinApi.SetFocus(Handle);
			}
		}

		/// <summary>
		/// Встановити іконку
		/// </summary>
		/// <param name="icon">шаблонна іконка</param>
		/// <param name="dpiX"></param>
		private void SetIcon(MessageBoxIcon icon, float dpiX)
		{
			switch (icon)
			{
				case MessageBoxIcon.None:
					// With no icon the size stays zero, so neither the icon column nor the height
					// calculation reserves any space.
					_pbIcon.Width = 0;
					_pbIcon.Height = 0;
					_pbIcon.Visible = false;
					return;
				case MessageBoxIcon.Hand:
				case MessageBoxIcon.Question:
				case MessageBoxIcon.Exclamation:
				case MessageBoxIcon.Asterisk:
					SetCustomIcon(icon);
					break;
				default:
					throw new Exception("Unknown icon!");
			}

			// 48 pixels at 96 DPI; at 144 DPI the icon is 72 by 72.
			int iconSize = (int)(48 * dpiX / 96f);
			_pbIcon.Size = new Size(iconSize, iconSize);
			_pbIcon.SvgImageSize = new Size(iconSize, iconSize);
		}

		private void SetCustomIcon(MessageBoxIcon icon)
		{
			string typeIcon = string.Empty;
			switch (icon)
			{
				case MessageBoxIcon.Asterisk:
					typeIcon = "Info";
					break;
				case MessageBoxIcon.Exclamation:
					typeIcon = "Warning";
					break;
				case MessageBoxIcon.Hand:
					typeIcon = "Error";
					break;
				case MessageBoxIcon.Question:
					typeIcon = "Question";
					break;
			}

			// The icon kind maps to an SVG image name in the "MsgBox" group.
			_pbIcon.SvgImage = Common.UI.ImageHelper.GetImage("MsgBox", typeIcon);
		}

		public string PrgName
		{
			get
			{
				// Any exception while reading the global name yields an empty string instead of
				// failing the dialog.
				try
				{
					return Globals.PrgName;
					// ReSharper disable UnusedVariable
				}
				catch (Exception)
				{
					return "";
				}
				// ReSharper restore UnusedVariable
			}
		}

		#region Перегружені варіанти методу MsgBox

		public static DialogResult Show(string text)
		{
			// These overloads only fill in defaults: null caption (later replaced by the program
			// name), OK button, no icon, first button as default.
			return Show(text, null, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(string text, string caption)
		{
			return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
		{
			return Show(text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(string text, MessageBoxButtons buttons)
		{
			return Show(text, null, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(string text, MessageBoxIcon icon)
		{
			return Show(text, null, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(text, null, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon, int timeout)
		{
			return Show(text, null, buttons, icon, MessageBoxDefaultButton.Button1, timeout);
		}

		public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon,
		                                MessageBoxDefaultButton defButton)
		{
			return Show(text, null, buttons, icon, defButton);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons,
		                                   MessageBoxIcon icon, MessageBoxDefaultButton defButton)
		{
			return Show(text, caption, buttons, icon, defButton, null);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons,
										   MessageBoxIcon icon, MessageBoxDefaultButton defButton, int? timeout)
		{
			// Every text-only overload ends here, so all of them share the thread handling in
			// SafeMsgBox.
			return SafeMsgBox(text, caption, buttons, icon, defButton, timeout);
		}

		public  DialogResult SafeShow(string text, string caption, MessageBoxButtons buttons,
											   MessageBoxIcon icon, MessageBoxDefaultButton defButton)
		{
			return SafeShow(text, caption, buttons, icon, defButton, null);
		}

		public DialogResult SafeShow(string text, string caption, MessageBoxButtons buttons,
											   MessageBoxIcon icon, MessageBoxDefaultButton defButton, int? timeout,
											   bool dontShowAgain = false, string dontShowAgainId = null)
		{
			// Init must run before either ShowDialog call, because it creates the whole layout.
			Init(text, caption, buttons, icon, defButton, timeout, dontShowAgain, dontShowAgainId);

			// Without a live main window and main form the dialog is shown unowned.
			if (Client.Globals.MainWindow == null || Client.Globals.MainForm == null ||
			    Client.Globals.MainForm.Disposing || Client.Globals.MainForm.IsDisposed)
				return ShowDialog();
			else
			{
				object waitScreen = null;
				try
				{
					// Pending messages are processed before the wait screen is shown. The finally
					// block hides the wait screen even if ShowDialog throws.
					Application.DoEvents();
					waitScreen = Client.Globals.MainWindow.ShowWaitScreen();
					var result = ShowDialog(Client.Globals.MainForm);
					return result;
				}
				finally
				{
					if (waitScreen != null)
						Client.Globals.MainWindow.HideWait(waitScreen); 
				}                    
			}
		}

		public static DialogResult SafeMsgBox(string text, string caption, MessageBoxButtons buttons)
		{
			return SafeMsgBox(text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult SafeMsgBox(string text, string caption, MessageBoxButtons buttons,
			MessageBoxIcon icon, MessageBoxDefaultButton defButton)
		{
			return SafeMsgBox(text, caption, buttons, icon, defButton, null);
		}

		public static DialogResult SafeMsgBox(string text, string caption, MessageBoxButtons buttons,
			MessageBoxIcon icon, MessageBoxDefaultButton defButton, int? timeout,
			bool dontShowAgain = false, string dontShowAgainId = null)
		{
			Form owner = Client.Globals.MainForm;
			// Invoke is used only when the main form has a handle and the caller is on another
			// thread. It blocks the caller until the dialog closes and returns the boxed result.
			if (owner != null && !owner.IsDisposed && !owner.Disposing && owner.IsHandleCreated)
			{
				if (owner.InvokeRequired)
				{
					return (DialogResult)owner.Invoke
						(new ShowMsgBoxDelegate(ShowMsgBox), text, caption, buttons, icon, defButton, timeout, dontShowAgain, dontShowAgainId);
				}

				return ShowMsgBox(text, caption, buttons, icon, defButton, timeout, dontShowAgain, dontShowAgainId);
			}
			else
			{
				return ShowMsgBox(text, caption, buttons, icon, defButton, timeout, dontShowAgain, dontShowAgainId);
			}
		}

		private static DialogResult ShowMsgBox(string text, string caption, MessageBoxButtons buttons,
			MessageBoxIcon icon, MessageBoxDefaultButton defButton, int? timeout, bool dontShowAgain = false, string dontShowAgainId = null)
		{
			using (var msgBox = new MsgBox())
			{
				// The using block disposes the form after the result and the check box state have
				// been read.
				var dialogResult = msgBox.SafeShow(text, caption, buttons, icon, defButton, timeout, dontShowAgain, dontShowAgainId);

				if(dontShowAgain)
				{
					var config = UserConfig.GetConfig(dontShowAgainId);
					if (config != null)
					{
						// The check box state is saved only when a config object exists for the
						// given id.
						config["DONTSHOWMSG"] = msgBox.ChkDontShowAgain.Checked ? "true" : "false";
						
						UserConfig.SaveConfig(dontShowAgainId, config);
					}
				}

				return dialogResult;
			}
		}

		#endregion

		#region MsgBox і метод ShowDialog (для відображення)

		/// <summary>
		/// Marked new because it hides an inherited member with the same signature.
		/// </summary>
		public static new DialogResult Show(IWin32Window owner, string text, MessageBoxButtons buttons,
											MessageBoxIcon icon)
		{
			return Show(owner, text, null, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
		{
			return Show(owner, text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons,
											   MessageBoxIcon icon, MessageBoxDefaultButton defButton)
		{
			var form = Client.Globals.MainForm;
			if (form != null)
			{
				// Calls from other threads are moved to the main form's thread; otherwise the
				// dialog is shown on the calling thread.
				if (form.IsHandleCreated && !form.IsDisposed && form.InvokeRequired)
				{
					return (DialogResult)form.Invoke(new SafeShowDialogDelegate(() =>
					{
						return SafeShowDialog(owner, text, caption, buttons, icon, defButton);
					}));
				}
				else
				{
					return SafeShowDialog(owner, text, caption, buttons, icon, defButton);
				}
			}
			else
			{
				return SafeShowDialog(owner, text, caption, buttons, icon, defButton);
			}
		}

		private static DialogResult SafeShowDialog(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, 
			MessageBoxIcon icon, MessageBoxDefaultButton defButton)
		{
			using (var msgBox = new MsgBox())
			{
				msgBox.Init(text, caption, buttons, icon, defButton, null);
				// A Control owner that is already disposed is ignored, and the dialog is shown
				// unowned. This path has no timeout and no check box.
				if (owner != null && !(owner is Control ownerControl && ownerControl.IsDisposed))
					return msgBox.ShowDialog(owner);

				return msgBox.ShowDialog();
			}
		}

		#endregion

		/// <summary>
		/// Mirrors ShowMsgBox so it can be passed to Control.Invoke. All eight arguments are passed
		/// explicitly there.
		/// </summary>
		private delegate DialogResult ShowMsgBoxDelegate(string text, string caption, MessageBoxButtons buttons,
		                                                MessageBoxIcon icon, MessageBoxDefaultButton defButton, int? timeout,
		                                                bool dontShowAgain = false, string dontShowAgainId = null);

		private void InitializeComponent()
		{
			SuspendLayout();
			// 
			// MsgBox
			// 
			Appearance.BackColor = System.Drawing.Color.White;
			Appearance.Options.UseBackColor = true;
			Appearance.Options.UseFont = true;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			ClientSize = new System.Drawing.Size(331, 261);
			Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
			Name = "MsgBox";
			ResumeLayout(false);
		}

		void timer_Elapsed(object arg1, ElapsedEventArgs arg2)
		{
			// Without a handle the tick does nothing. Close on a modal form makes ShowDialog
			// return Cancel.
			if (IsHandleCreated)
				Invoke(new MethodInvoker(Close));
		}
	}
}
