using System;

namespace ZvitInterface.RstCommon
{
    /// <summary>One field (column) of a register configuration and its saved view state.</summary>
    public class FieldDescription
    {
        public string Name { get; set; }

        public string Caption { get; set; }

        /// <summary>A field with a caption is shown as a grid column.</summary>
        public bool Visual => !string.IsNullOrEmpty(Caption);

        public bool Excluded { get; set; }

        public int VisiblePosition { get; set; }

        public int Width { get; set; }

        public bool SortedAsc { get; set; }

        public bool SortedDesc { get; set; }

        public bool GroupByColumn { get; set; }

        public int GroupByColumnIndx { get; set; }

        public VisibleGroup VGroup { get; set; }

        public Type FieldType { get; set; }

        public bool DateWithTime { get; set; }

        public int Precision { get; set; }

        public CellTextAlign Align { get; set; }

        public VList ValList { get; set; }

        public ValChoise ValChoise { get; set; }

        /// <summary>Fields added to the result after the query, not filtered by it.</summary>
        public bool IncludeAfterQuery { get; set; }

        /// <summary>Tables the field depends on, e.g. "ORG".</summary>
        public string RDepends { get; set; }
    }
}
