// Stand-in for the UltraWinGrid enumerations the library uses.
using System;

namespace Infragistics.Win.UltraWinGrid
{
    public enum Activation { AllowEdit, ActivateOnly, NoEdit, Disabled }
    public enum AllowAddNew { Default, No, Yes, TemplateOnTop, TemplateOnBottom }

    [Flags]
    public enum AllowMultiCellOperation { Default = 0, None = 1, Copy = 2, Reserved = 1 << 30 }

    public enum AutoFitStyle { None, ResizeAllColumns, ExtendLastColumn }
    public enum CellClickAction { Default, Edit, RowSelect, CellSelect, EditAndSelectText }
    public enum ChildRow { First, Last }
    public enum ColumnStyle { Default, Edit, CheckBox, TriStateCheckBox, Button }
    public enum FilterEvaluationTrigger { Default, OnCellValueChange, OnLeaveCell }
    public enum FilterOperandStyle { Default, None, Edit, Combo, DropDownList, UseColumnEditor, FilterUIProvider, FilterUIType }
    public enum FilterOperatorDefaultValue { Default, Equals, NotEquals, LessThan, LessThanOrEqualTo, GreaterThan, GreaterThanOrEqualTo, Contains, StartsWith }

    /// <summary>
    /// Only the plain comparison flags are declared in this stub; Infragistics also has flags for
    /// Like, Match, StartsWith, Contains and more.
    /// </summary>
    [Flags]
    public enum FilterOperatorDropDownItems
    {
        Default = 0,
        Equals = 1,
        NotEquals = 2,
        LessThan = 4,
        LessThanOrEqualTo = 8,
        GreaterThan = 16,
        GreaterThanOrEqualTo = 32,
        All = 0xFFFF
    }

    public enum FilterOperatorLocation { Default, WithOperand, AboveOperand, Hidden }
    public enum FilterUIType { Default, HeaderIcons, FilterRow }
    public enum HeaderCheckBoxAlignment { Default, Left, Center, Right }
    public enum HeaderCheckBoxSynchronization { Default, None, Band, RowsCollection }
    public enum HeaderCheckBoxVisibility { Default, Never, Always, WhenUsingCheckEditor }
    public enum HeaderClickAction { Default, Select, SortSingle, SortMulti }
    public enum ProcessMode { Lazy, Synchronous, SynchronousExpanded }
    public enum PropertyCategories { All, Summaries }
    public enum RowFilterMode { Default, AllRowsInBand, SiblingRowsOnly }
    public enum RowSizing { Default, AutoFree, Fixed, Free }
    public enum ScrollBounds { Default, ScrollToLastItem, ScrollToFill }
    public enum ScrollStyle { Default, Immediate, Deferred }
    public enum SelectType { Default, None, Single, Extended }
    public enum SiblingRow { First, Last, Next, Previous }
    public enum SortIndicator { Default, None, Ascending, Descending, Disabled }
    public enum ViewStyle { SingleBand, MultiBand }
    public enum ViewStyleBand { Vertical, Horizontal, OutlookGroupBy }

    /// <summary>
    /// Only a few actions are declared in this stub, while the Infragistics enumeration has many
    /// more, so code that names any other action will not compile against it.
    /// </summary>
    public enum UltraGridAction
    {
        CopyWithHeaders,
        EnterEditMode,
        ExitEditMode,
        FirstRowInGrid,
        LastRowInGrid,
        FirstCellInRow,
        AppendRow,
        PrevCellByTab,
        NextCellByTab,
        NextRowFirstCell
    }

    /// <summary>
    /// Infragistics defines many more grid states, but only these five are declared in this stub.
    /// </summary>
    [Flags]
    public enum UltraGridState
    {
        RowFirst = 1,
        RowLast = 2,
        CellFirst = 4,
        CellLast = 8,
        InEdit = 16
    }
}
