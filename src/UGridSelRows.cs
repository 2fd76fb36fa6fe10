/*
 * Saves and restores a grid's row selection by the value of one key column. SaveSelectedRows
 * replaces the stored list with the key of each selected row, cast to T. LoadSelectedRows clears
 * the current selection and active row, selects every row whose key matches a saved value, and
 * activates the first match, or the first row if nothing matched. Save must run before the grid is
 * rebound and Load after.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using Infragistics.Win.UltraWinGrid;

namespace ZvitClientInterface
{
    public class UGridSelRows<T>
        where T : struct
    {
        public UltraGrid Grid { get; }

        private readonly string _key;

        public List<T> RowKeyValues { get; } = new List<T>();

        public UGridSelRows(UltraGrid grid, string keyColumnName)
        {
            Grid = grid;
            _key = keyColumnName;
        }

        public void SaveSelectedRows()
        {
            if (Grid is null || _key is null)
                return;

            RowKeyValues.Clear();
            if (Grid.Rows.Count == 0) return;
            // The unboxing cast throws if a cell holds null, DBNull or a type other than T, and
            // nothing here catches it.
            foreach (UltraGridRow row in Grid.Selected.Rows)
                RowKeyValues.Add((T) row.GetCellValue(_key));
        }

        public void LoadSelectedRows()
        {
            if (Grid is null || Grid.Rows.Count == 0 || string.IsNullOrEmpty(_key))
                return;

            // Any exception while restoring is caught and ignored, so selection can stop partway
            // through the saved keys.
            try
            {
                if (Grid.Selected.Rows.Count > 0)
                {
                    Grid.Selected.Rows.Clear();
                }

                if (Grid.ActiveRow != null)
                    Grid.ActiveRow.Activated = false;

                foreach (T key in RowKeyValues)
                    SelectRow(key);

                // установка активной строки
                if (Grid.ActiveRow == null && Grid.Rows.Count > 0)
                    Grid.ActiveRow = Grid.Rows[0];
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Scans all rows for each saved key, so cost grows as keys times rows; every row with an
        /// equal key is selected, not just the first.
        /// </summary>
        private void SelectRow(T keyValue)
        {
            foreach (UltraGridRow row in Grid.Rows)
            {
                if (((T) row.GetCellValue(_key)).Equals(keyValue))
                {
                    if (Grid.ActiveRow == null)
                        row.Activated = true;
                    row.Selected = true;
                }
            }
        }
    }
}
