using System.Collections.Generic;

namespace ZvitInterface.RstCommon
{
    /// <summary>The fields of a register configuration, found by name.</summary>
    public class FieldsCollection : List<FieldDescription>
    {
        /// <summary>The field with this name, or null.</summary>
        public FieldDescription this[string name] => Find(f => f.Name == name);

        /// <summary>Clears the saved view state (sorting, grouping) before it is read again from a grid.</summary>
        public void Renew()
        {
            foreach (FieldDescription fd in this)
            {
                fd.SortedAsc = false;
                fd.SortedDesc = false;
                fd.GroupByColumn = false;
                fd.GroupByColumnIndx = 0;
            }
        }
    }
}
