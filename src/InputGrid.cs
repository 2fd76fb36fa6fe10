/*
 * Reshapes an UltraGrid's keyboard handling for row-by-row data entry. Arrow keys and Return move
 * between cells, and cells open their editor as soon as they are activated. OnKeyDown chooses a
 * behavior from three things: whether the active cell is being edited, whether its editor has a
 * dropdown, and the column's data type. Each move first commits the cell through TryPerformAction,
 * which reads the cancelEvent flag that OnBeforeCellUpdate sets from e.Cancel, so a rejected value
 * stops the move. New rows get 0 in empty checkbox cells, and a failing update selects the cell's
 * text before the exception is rethrown.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Reflection;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

namespace ZvitClientInterface
{
	[Serializable, ToolboxItem(true), DesignTimeVisible(true)]
	public class InputGrid : UltraGrid
	{
		/// <summary>
		/// Gives DisplayLayout a new Appearance object created by this grid.
		/// </summary>
		public InputGrid ()
		{
			Infragistics.Win.Appearance a = new Infragistics.Win.Appearance();
			DisplayLayout.Appearance = a;
		}

		/// <summary>
		/// Handles keys in three stages: Shift or Control combinations, a cell that is not being
		/// edited, and a cell in edit mode. Every path still ends in base.OnKeyDown, with Handled
		/// set wherever this method has acted on the key.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// With Shift or Control held, only Ctrl+Home and Ctrl+End get special handling; every
			// other combination goes to the base grid unchanged.
			if(e.Shift || e.Control)
			{
				if(e.KeyCode == Keys.Home && e.Control)
				{
					// Goes to the first row, then its first cell, then opens the editor so typing
					// can start at once.
					PerformAction(UltraGridAction.FirstRowInGrid);
					PerformAction(UltraGridAction.FirstCellInRow);
					PerformAction(UltraGridAction.EnterEditMode);
					e.Handled = true;
				}
				// Ctrl+End goes to the last row but, like Ctrl+Home, lands on that row's first
				// cell and not its last.
				if(e.KeyCode == Keys.End && e.Control)
				{
					PerformAction(UltraGridAction.LastRowInGrid);
					PerformAction(UltraGridAction.FirstCellInRow);
					PerformAction(UltraGridAction.EnterEditMode);
					e.Handled = true;
				}
				base.OnKeyDown (e);
				return;
			}
			UltraGridCell activeCell = ActiveCell;
			// Return on a cell that is not being edited first tries to open its editor. Only if
			// the editor opens is the key consumed here; otherwise the cell is still out of edit
			// mode and the navigation switch below handles Return.
			if(activeCell != null && !activeCell.IsInEditMode && e.KeyData == Keys.Return)
			{
				TryPerformAction(UltraGridAction.EnterEditMode);
				if(activeCell.IsInEditMode)
				{
					e.Handled = true;
					base.OnKeyDown (e);
					return;
				}
			}

			// Navigation while no editor is open. Every key that reaches this block is marked
			// handled at the end, even keys the switch does not match.
			if(activeCell != null && !activeCell.IsInEditMode)
			{
				switch(e.KeyData)
				{
					case (Keys.Up):
						// Up is skipped on the first row. The commit through TryPerformAction must
						// not be cancelled. ActiveCell is checked again because it is read after
						// the exit action has run.
						if((this.CurrentState & UltraGridState.RowFirst) == 0 && TryPerformAction(UltraGridAction.ExitEditMode) && (this.ActiveCell != null))
						{
							// The target is the row above in the same column; for example, row 3
							// and column 2 give row 2 and column 2. The RowFirst test above is
							// what keeps Index at 0 or more, since the bounds check covers only
							// the upper end.
							int Index = ActiveCell.Row.Index - 1;
							int ColIndex = this.ActiveCell.Column.Index;
							if(this.Rows.Count > Index)
							{
								// Both selections are cleared first so that only the newly
								// activated cell is left selected.
								this.Selected.Rows.Clear();
								this.Selected.Cells.Clear();
								
								this.Rows[Index].Cells[ColIndex].Activate();
								this.Rows[Index].Cells[ColIndex].Selected = true;
							}
						}
						e.Handled = true;
						break;
                        
					case (Keys.Down):
						// Down mirrors Up. If the computed index reaches Rows.Count, AppendRow
						// runs before the bounds check is repeated. For example, with Count 5 and
						// Index 5, one appended row makes Count 6 and the move proceeds into the
						// new row.
						if((this.CurrentState & UltraGridState.RowLast) == 0 && TryPerformAction(UltraGridAction.ExitEditMode) && (this.ActiveCell != null))
						{
							int Index = ActiveCell.Row.Index + 1;
							int ColIndex = this.ActiveCell.Column.Index;
							if(this.Rows.Count <= Index)
							{
								this.PerformAction(UltraGridAction.AppendRow);
							}
							if(this.Rows.Count > Index)
							{
								this.Selected.Rows.Clear();
								this.Selected.Cells.Clear();
								
								this.Rows[Index].Cells[ColIndex].Activate();
								this.Rows[Index].Cells[ColIndex].Selected = true;
							}
						}
						e.Handled = true;
						break;

					case (Keys.Left):
						// Left is blocked only on the grid's very first cell, where both RowFirst
						// and CellFirst are set. From a row's first cell, PrevCellByTab goes on to
						// the previous row in tab order.
						if((this.CurrentState & UltraGridState.RowFirst) == 0 || (this.CurrentState & UltraGridState.CellFirst) == 0)
						{
							if(TryPerformAction(UltraGridAction.ExitEditMode))
							{
								PerformAction(UltraGridAction.PrevCellByTab);
							}
						}
						e.Handled = true;
						break;

					case (Keys.Right):
						// Right is the mirror of Left: it is blocked only on the last cell of the
						// last row.
						if((this.CurrentState & UltraGridState.RowLast) == 0 || (this.CurrentState & UltraGridState.CellLast) == 0)
						{
							if(TryPerformAction(UltraGridAction.ExitEditMode))
							{
								PerformAction(UltraGridAction.NextCellByTab);
							}
						}
						e.Handled = true;
						break;

					case (Keys.Return):
						// Return with no editor open advances only for text, dropdown, checkbox
						// and button columns. It moves to the next cell in tab order unless the
						// active cell is the grid's last cell.
						if(activeCell.Column.Editor.SupportsSelectableText || activeCell.Column.Editor.SupportsDropDown || activeCell.Column.Style == ColumnStyle.CheckBox || activeCell.Column.Style == ColumnStyle.Button)
						{
							if((this.CurrentState & UltraGridState.RowLast) == 0 || (this.CurrentState & UltraGridState.CellLast) == 0)
							{
								if(TryPerformAction(UltraGridAction.ExitEditMode))
								{
									PerformAction(UltraGridAction.NextCellByTab);
								}
							}
							else if ((this.CurrentState & UltraGridState.RowLast) == 0 || (this.CurrentState & UltraGridState.CellLast) == 0)
							{
								if(TryPerformAction(UltraGridAction.ExitEditMode))
								{
									PerformAction(UltraGridAction.NextRowFirstCell);
								}
							}
							e.Handled = true;
						}
						break;
				}
				e.Handled = true;
				base.OnKeyDown (e);
				return;
			}
			// Edit mode: text-editing rules apply only to plain editors, because dropdown editors
			// need Up, Down and Return for their list.
			if(activeCell != null && activeCell.IsInEditMode)
			{
				if(activeCell.Column.Editor.SupportsDropDown)
				{
					switch(e.KeyData)
					{
						case (Keys.Up):
							// While the list is open, Up is left to the list, and Handled is not
							// set.
							if(activeCell.Column.Editor.IsDroppedDown)
							{
								break;
							}
							if((this.CurrentState & UltraGridState.RowFirst) == 0 && TryPerformAction(UltraGridAction.ExitEditMode) && (this.ActiveCell != null))
							{
								int Index = ActiveCell.Row.Index - 1;
								int ColIndex = this.ActiveCell.Column.Index;
								if(this.Rows.Count > Index)
								{
									this.Selected.Rows.Clear();
									this.Selected.Cells.Clear();
									
									this.Rows[Index].Cells[ColIndex].Activate();
									this.Rows[Index].Cells[ColIndex].Selected = true;
								}
							}
							e.Handled = true;
							break;
                        
						case (Keys.Down):
							// While the list is open, Down also belongs to the list so it can move
							// its selection.
							if(activeCell.Column.Editor.SupportsDropDown && activeCell.Column.Editor.IsDroppedDown)
							{
								break;
							}
							if((this.CurrentState & UltraGridState.RowLast) == 0 && TryPerformAction(UltraGridAction.ExitEditMode) && (this.ActiveCell != null))
							{
								int Index = ActiveCell.Row.Index + 1;
								int ColIndex = this.ActiveCell.Column.Index;
								if(this.Rows.Count <= Index)
								{
									this.PerformAction(UltraGridAction.AppendRow);
								}
								if(this.Rows.Count > Index)
								{
									this.Selected.Rows.Clear();
									this.Selected.Cells.Clear();
									
									this.Rows[Index].Cells[ColIndex].Activate();
									this.Rows[Index].Cells[ColIndex].Selected = true;
								}
							}
							e.Handled = true;
							break;

						case (Keys.Left):
							if((this.CurrentState & UltraGridState.RowFirst) == 0 || (this.CurrentState & UltraGridState.CellFirst) == 0)
							{
								if(TryPerformAction(UltraGridAction.ExitEditMode))
								{
									PerformAction(UltraGridAction.PrevCellByTab);
								}
							}
							e.Handled = true;
							break;

						case (Keys.Right):
							if((this.CurrentState & UltraGridState.RowLast) == 0 || (this.CurrentState & UltraGridState.CellLast) == 0)
							{
								if(TryPerformAction(UltraGridAction.ExitEditMode))
								{
									PerformAction(UltraGridAction.NextCellByTab);
								}
							}
							e.Handled = true;
							break;

						case (Keys.Return):
							// Date editors commit and move right on Return instead of opening
							// their dropdown.
							if(activeCell.Column.Editor is Infragistics.Win.DateTimeEditor)
							{
								if((this.CurrentState & UltraGridState.RowLast) == 0 || (this.CurrentState & UltraGridState.CellLast) == 0)
								{
									if(TryPerformAction(UltraGridAction.ExitEditMode))
									{
										PerformAction(UltraGridAction.NextCellByTab);
									}
								}
								e.Handled = true;
							}
							else
							{
								// For other dropdown editors, the first Return opens the list and
								// is consumed only if DropDown reports success. A Return while the
								// list is open commits the value and moves on.
								if(!activeCell.Column.Editor.IsDroppedDown)
								{
									if(activeCell.Column.Editor.DropDown())
									{
										e.Handled = true;
									}
								}
								else
								{
									if((this.CurrentState & UltraGridState.RowLast) == 0 || (this.CurrentState & UltraGridState.CellLast) == 0)
									{
										if(TryPerformAction(UltraGridAction.ExitEditMode))
										{
											PerformAction(UltraGridAction.NextCellByTab);
										}
									}
									else if ((this.CurrentState & UltraGridState.RowLast) == 0 || (this.CurrentState & UltraGridState.CellLast) == 0)
									{
										if(TryPerformAction(UltraGridAction.ExitEditMode))
										{
											PerformAction(UltraGridAction.NextRowFirstCell);
										}
									}
									e.Handled = true;
								}
							}
							break;
					}
				}
				else
				{
					// Plain editors. Up and Down here also reopen the editor on the target cell,
					// so vertical entry continues without an extra key press.
					switch(e.KeyData)
					{
						case (Keys.Up):
							if((this.CurrentState & UltraGridState.RowFirst) == 0 && TryPerformAction(UltraGridAction.ExitEditMode) && (this.ActiveCell != null))
							{
								int Index = ActiveCell.Row.Index - 1;
								int ColIndex = this.ActiveCell.Column.Index;
								if(this.Rows.Count > Index)
								{
									this.Selected.Rows.Clear();
									this.Selected.Cells.Clear();
									
									this.Rows[Index].Cells[ColIndex].Activate();
									this.Rows[Index].Cells[ColIndex].Selected = true;
									TryPerformAction(UltraGridAction.EnterEditMode);
								}
							}
							e.Handled = true;
							break;
                        
						case (Keys.Down):
							if((this.CurrentState & UltraGridState.RowLast) == 0 && TryPerformAction(UltraGridAction.ExitEditMode) && (this.ActiveCell != null))
							{
								int Index = ActiveCell.Row.Index + 1;
								int ColIndex = this.ActiveCell.Column.Index;
								if(this.Rows.Count <= Index)
								{
									this.PerformAction(UltraGridAction.AppendRow);
								}
								if(this.Rows.Count > Index)
								{
									this.Selected.Rows.Clear();
									this.Selected.Cells.Clear();
									
									this.Rows[Index].Cells[ColIndex].Activate();
									this.Rows[Index].Cells[ColIndex].Selected = true;
									TryPerformAction(UltraGridAction.EnterEditMode);
								}
							}
							e.Handled = true;
							break;

						case (Keys.Left):
							// A date cell is left to the left only when nothing is selected and
							// its text is exactly 10 characters long. The caret must be at
							// position 0, or at position 2 when the value is DBNull.
							if(activeCell.Column.DataType == typeof(System.DateTime))
							{
								if(activeCell.Column.Editor.SupportsSelectableText && (activeCell.SelStart == 0 || (activeCell.SelStart == 2 && activeCell.Value == System.DBNull.Value)) && activeCell.SelLength == 0 && activeCell.Text.Length == 10)
								{
									if((this.CurrentState & UltraGridState.RowFirst) == 0 || (this.CurrentState & UltraGridState.CellFirst) == 0)
									{
										if(TryPerformAction(UltraGridAction.ExitEditMode))
										{
											PerformAction(UltraGridAction.PrevCellByTab);
										}
									}
									e.Handled = true;
								}
							}
							else if((activeCell.Column.DataType == typeof(System.Double) || activeCell.Column.DataType == typeof(System.Int32) || activeCell.Column.DataType == typeof(System.Int64) || activeCell.Column.DataType == typeof(System.Decimal) || activeCell.Column.DataType ==  typeof(System.Single)) && activeCell.Text != string.Empty)
							{
								// A numeric cell with text moves left only when nothing is
								// selected and no digit lies before the caret. For example, in "$
								// 12" a caret at 2 has only "$ " before it, so MoveForward is
								// true; a caret at 3 sees '1', and the key stays in the editor.
								if(activeCell.Column.Editor.SupportsSelectableText && activeCell.SelText == string.Empty)
								{
									bool MoveForward = false;
									if(activeCell.SelStart == 0)
									{
										MoveForward = true;
									}
									else
									{
										bool bNumeric = false;
										for(int i = 0; i < activeCell.SelStart; i++)
										{
											if(activeCell.Text[i] >= '0' && activeCell.Text[i] <= '9')
											{
												bNumeric = true;
												break;
											}
										}
										MoveForward = !bNumeric;
									}
									if(MoveForward)
									{
										if((this.CurrentState & UltraGridState.RowFirst) == 0 || (this.CurrentState & UltraGridState.CellFirst) == 0)
										{
											if(TryPerformAction(UltraGridAction.ExitEditMode))
											{
												PerformAction(UltraGridAction.PrevCellByTab);
											}
										}
										e.Handled = true;
									}
								}
							}
							else if(activeCell.Column.Editor.SupportsSelectableText && activeCell.SelStart == 0 && activeCell.SelLength == 0)
							{
								// For any other type, the caret must be at 0 with nothing selected
								// before Left leaves the cell.
								if((this.CurrentState & UltraGridState.RowFirst) == 0 || (this.CurrentState & UltraGridState.CellFirst) == 0)
								{
									if(TryPerformAction(UltraGridAction.ExitEditMode))
									{
										PerformAction(UltraGridAction.PrevCellByTab);
									}
								}
								e.Handled = true;
							}
							break;

						case (Keys.Right):
							if(activeCell.Column.DataType == typeof(System.DateTime))
							{
								// A date cell is left to the right only when the caret sits at the
								// end of its text.
								if(activeCell.Column.Editor.SupportsSelectableText && activeCell.SelStart == activeCell.Text.Length)
								{
									if((this.CurrentState & UltraGridState.RowLast) == 0 || (this.CurrentState & UltraGridState.CellLast) == 0)
									{
										if(TryPerformAction(UltraGridAction.ExitEditMode))
										{
											PerformAction(UltraGridAction.NextCellByTab);
										}
									}
									e.Handled = true;
								}
							}
							else if(activeCell.Column.DataType == typeof(System.Double) || activeCell.Column.DataType == typeof(System.Int32) || activeCell.Column.DataType == typeof(System.Int64) || activeCell.Column.DataType == typeof(System.Decimal) || activeCell.Column.DataType ==  typeof(System.Single))
							{
								// If the column's editor reports it is not editing, the move
								// happens directly and Handled is not set. Otherwise the cell is
								// left only when all the text is selected or the caret is at the
								// end.
								if(!activeCell.Column.Editor.IsInEditMode)
								{
									PerformAction(UltraGridAction.NextCellByTab);
								}
								else if(activeCell.Column.Editor.SupportsSelectableText && (activeCell.Column.Editor.SelectionLength == activeCell.Column.Editor.TextLength || activeCell.Column.Editor.SelectionStart == activeCell.Column.Editor.TextLength))
								{
									if((this.CurrentState & UltraGridState.RowLast) == 0 || (this.CurrentState & UltraGridState.CellLast) == 0)
									{
										if(TryPerformAction(UltraGridAction.ExitEditMode))
										{
											PerformAction(UltraGridAction.NextCellByTab);
										}
									}
									e.Handled = true;
								}
							}
							else if(activeCell.Column.Editor.SupportsSelectableText && activeCell.SelStart+activeCell.SelLength == activeCell.Text.Length)
							{
								// For other types, the selection must reach the end of the text;
								// for example, "abc" with SelStart 1 and SelLength 2 gives 3, so
								// the cell is left.
								if((this.CurrentState & UltraGridState.RowLast) == 0 || (this.CurrentState & UltraGridState.CellLast) == 0)
								{
									if(TryPerformAction(UltraGridAction.ExitEditMode))
									{
										PerformAction(UltraGridAction.NextCellByTab);
									}
								}
								e.Handled = true;
							}
							break;

						case (Keys.Return):
							// Return in edit mode commits and tabs onward for text, dropdown and
							// checkbox columns. Button columns are not in this list, unlike the
							// branch for cells that are not being edited.
							if(activeCell.Column.Editor.SupportsSelectableText || activeCell.Column.Editor.SupportsDropDown || activeCell.Column.Style == ColumnStyle.CheckBox)
							{
								if((this.CurrentState & UltraGridState.RowLast) == 0 || (this.CurrentState & UltraGridState.CellLast) == 0)
								{
									if(TryPerformAction(UltraGridAction.ExitEditMode))
									{
										PerformAction(UltraGridAction.NextCellByTab);
									}
								}
								else if ((this.CurrentState & UltraGridState.RowLast) == 0 || (this.CurrentState & UltraGridState.CellLast) == 0)
								{
									if(TryPerformAction(UltraGridAction.ExitEditMode))
									{
										PerformAction(UltraGridAction.NextRowFirstCell);
									}
								}
								e.Handled = true;
							}
							break;
					}
				}
			}
			// Keys not consumed above, including all edit-mode keys that match no case, reach the
			// base grid.
			base.OnKeyDown (e);
		}

		/// <summary>
		/// The base runs first, so InitializeRow subscribers see the row before any defaults are
		/// set. Checkbox cells in the add row that hold DBNull then get 0.
		/// </summary>
		protected override void OnInitializeRow(InitializeRowEventArgs e)
		{
			base.OnInitializeRow (e);
			if(e.Row.IsAddRow)
			{
				foreach(UltraGridCell c in e.Row.Cells)
				{
					if(c.StyleResolved == ColumnStyle.CheckBox && c.Value == System.DBNull.Value)
					{
						c.Value = 0;
					}
				}
			}
		}

		/// <summary>
		/// Opens the editor on every activated cell that allows it, which is why navigation always
		/// lands ready for typing.
		/// </summary>
		protected override void OnAfterCellActivate()
		{
			base.OnAfterCellActivate();
			if(this.ActiveCell.CanEnterEditMode)
			{
				PerformAction(UltraGridAction.EnterEditMode);
			}
		}
		/// <summary>
		/// Shared between TryPerformAction, OnBeforeCellUpdate and CancelEvent. It is reset at the
		/// start of each TryPerformAction call and read at its end.
		/// </summary>
		private bool cancelEvent = false;
		/// <summary>
		/// Lets event handlers veto the action that TryPerformAction is currently running. A call
		/// made outside that window is cleared by the next reset.
		/// </summary>
		public void CancelEvent()
		{
			cancelEvent = true;
		}

		public bool TryExitEditMode()
		{
			return TryPerformAction(UltraGridAction.ExitEditMode);
		}

		/// <summary>
		/// Returns false when a BeforeCellUpdate cancel, or a CancelEvent call, happened during the
		/// action. For example, if a validation handler sets e.Cancel while ExitEditMode is
		/// committing, the result is false, and the arrow-key code stays on the cell.
		/// </summary>
		public bool TryPerformAction(UltraGridAction action)
		{
			cancelEvent = false;
			PerformAction(action);
			return !cancelEvent;
		}

		/// <summary>
		/// Cached once so Helper can look up UltraGridCell's fields by reflection.
		/// </summary>
		private static System.Type cellType = typeof(UltraGridCell);
		/// <summary>
		/// Reads and writes the cell's non-public displayText field by reflection, bypassing the
		/// cell's public members.
		/// </summary>
		internal class Helper
		{
			public static string GetDisplayText(UltraGridCell c)
			{
				return cellType.GetField("displayText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c)as string;
			}
			public static void SetDisplayText(UltraGridCell c, string txt)
			{
				cellType.GetField("displayText", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, txt);
			}
		}

		/// <summary>
		/// After the base raises the event, the handlers' e.Cancel is copied into cancelEvent for
		/// TryPerformAction. If a handler throws, the cell's whole text is selected before the
		/// original exception is rethrown with its stack intact.
		/// </summary>
		protected override void OnBeforeCellUpdate(BeforeCellUpdateEventArgs e)
		{
			try
			{
				base.OnBeforeCellUpdate (e);
				cancelEvent = e.Cancel;
			}
			catch
			{
				UltraGridCell c = e.Cell;
				if(c.Column.Editor.SupportsSelectableText)
				{
					c.SelStart = 0;
					c.SelLength = c.Text.Length;
				}
				throw;
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			UltraGridCell c = this.ActiveCell;
		}

		/// <summary>
		/// Any exception raised while the base grid processes a window message is caught and
		/// discarded here, so it does not leave WndProc.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			try
			{
				base.WndProc (ref m);
			}
			catch
			{
			}
		}
	}
}
