using System.Collections.Generic;
using System.Data;

namespace ZvitInterface
{
    /// <summary>Reference books (handbooks) kept by the server.</summary>
    public interface IRefBook
    {
        /// <summary>The columns of the first record of a book whose field has the value (empty if none).</summary>
        Dictionary<string, object> GetRecordDirect(string book, string field, string value);

        string GetDictCaptionByName(string book);

        DataTable GetSprTableSchema(int sprType);

        /// <summary>Inserts the table's row into a book and returns its new code.</summary>
        long InsertRow(int sprType, DataTable table, int rowIndex);

        DataTable GetDictionaryRowHBDEPART(long firm, string dept);

        void DeleteIncorrectPrefRows();

        List<HelpInfo> GetHelpInfo(string file);
    }
}
