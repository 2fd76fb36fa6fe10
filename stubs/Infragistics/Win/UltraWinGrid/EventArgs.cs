// Stand-in for the UltraWinGrid event argument classes and handlers the library uses.
using System;
using System.ComponentModel;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// This stub carries only Row, while the Infragistics class also has ReInitialize, which tells
    /// a handler whether the row is being initialized again.
    /// </summary>
    public class InitializeRowEventArgs : EventArgs
    {
        internal InitializeRowEventArgs(UltraGridRow row)
        {
            Row = row;
        }

        public UltraGridRow Row { get; }
    }

    public delegate void InitializeRowEventHandler(object sender, InitializeRowEventArgs e);

    public class DoubleClickRowEventArgs : EventArgs
    {
        internal DoubleClickRowEventArgs(UltraGridRow row)
        {
            Row = row;
        }

        public UltraGridRow Row { get; }
    }

    public delegate void DoubleClickRowEventHandler(object sender, DoubleClickRowEventArgs e);

    public class BeforeRowFilterChangedEventArgs : CancelEventArgs
    {
        internal BeforeRowFilterChangedEventArgs(ColumnFilter newColumnFilter)
        {
            NewColumnFilter = newColumnFilter;
        }

        public ColumnFilter NewColumnFilter { get; }
        public ProcessMode ProcessMode { get; set; }
    }

    public delegate void BeforeRowFilterChangedEventHandler(object sender, BeforeRowFilterChangedEventArgs e);

    public class FilterCellValueChangedEventArgs : EventArgs
    {
        internal FilterCellValueChangedEventArgs(UltraGridFilterCell filterCell)
        {
            FilterCell = filterCell;
        }

        public UltraGridFilterCell FilterCell { get; }
    }

    public delegate void FilterCellValueChangedEventHandler(object sender, FilterCellValueChangedEventArgs e);

    public class FilterRowEventArgs : EventArgs
    {
        internal FilterRowEventArgs(UltraGridRow row, bool rowFilteredOut)
        {
            Row = row;
            RowFilteredOut = rowFilteredOut;
        }

        public UltraGridRow Row { get; }
        public bool RowFilteredOut { get; set; }
    }

    public delegate void FilterRowEventHandler(object sender, FilterRowEventArgs e);

    public class BeforeRowFilterDropDownPopulateEventArgs : EventArgs
    {
        internal BeforeRowFilterDropDownPopulateEventArgs(UltraGridColumn column, ValueList valueList)
        {
            Column = column;
            ValueList = valueList;
        }

        public UltraGridColumn Column { get; }
        public ValueList ValueList { get; }
        public bool Handled { get; set; }
    }

    public delegate void BeforeRowFilterDropDownPopulateEventHandler(object sender, BeforeRowFilterDropDownPopulateEventArgs e);

    /// <summary>
    /// This stub carries only Cell, while the Infragistics class also gives NewValue, the value
    /// about to be written to the cell.
    /// </summary>
    public class BeforeCellUpdateEventArgs : CancelEventArgs
    {
        internal BeforeCellUpdateEventArgs(UltraGridCell cell)
        {
            Cell = cell;
        }

        public UltraGridCell Cell { get; }
    }

    public delegate void BeforeCellUpdateEventHandler(object sender, BeforeCellUpdateEventArgs e);
}
