using System.Collections.Generic;
using System.Data;

namespace ZvitInterface
{
    /// <summary>A subsystem's tab whose register filter can be read and set from outside (the 1C link).</summary>
    public interface ISubSysFilter
    {
        /// <summary>Writes the current filter into the table's fields.</summary>
        void FillFilter(DataTable table);

        /// <summary>Applies a filter given as field name and value.</summary>
        void ApplyFilter(Dictionary<string, string> filter);
    }
}
