namespace ZvitInterface.RstCommon
{
    /// <summary>Horizontal alignment of a column's cells (Undef: the grid's own).</summary>
    public enum CellTextAlign
    {
        CellTextAlign_Undef = 0,
        CellTextAlign_Left = 1,
        CellTextAlign_Center = 2,
        CellTextAlign_Right = 3
    }
}
