using System;

namespace ZvitInterface.RstCommon
{
    /// <summary>A shown field with the index of its group; sorts by group, then by position.</summary>
    public class VisualColumn : IComparable
    {
        public VisualColumn(FieldDescription fld, int grpKey)
        {
            Fld = fld;
            GrpKey = grpKey;
        }

        public FieldDescription Fld { get; }

        public int GrpKey { get; }

        public int CompareTo(object obj)
        {
            VisualColumn c = (VisualColumn)obj;
            int ret = GrpKey.CompareTo(c.GrpKey);
            if (ret == 0)
                ret = Fld.VisiblePosition.CompareTo(c.Fld.VisiblePosition);
            return ret;
        }
    }
}
