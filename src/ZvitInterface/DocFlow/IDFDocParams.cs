using System.Collections.Generic;

namespace ZvitInterface.DocFlow
{
    /// <summary>Parameters of document flow.</summary>
    public interface IDFDocParams
    {
        /// <summary>Values of a document flow book (e.g. "DEPTS") of a firm, by code.</summary>
        Dictionary<int, string> GetSprValues(string book, int firm);
    }
}
