// Stand-in for the application server's reference-book service: each book is a store table of its name.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZvitInterface;

namespace Server
{
    public partial class AppServer : IRefBook
    {
        private void SchemaRefBook()
        {
            AddSchema("DICTS", new[] { ("NAME", typeof(string)), ("CAPTION", typeof(string)) });
            AddSchema("HBDEPART", new[] { ("CODE", typeof(long)), ("IDORG", typeof(long)), ("DEPT", typeof(string)), ("NAME", typeof(string)) });
            AddSchema("HELPINFO", new[] { ("FILE", typeof(string)), ("USERCONTROLNAME", typeof(string)), ("SUBSYSTEM", typeof(string)), ("CHMFILENAME", typeof(string)) });
        }

        public Dictionary<string, object> GetRecordDirect(string book, string field, string value)
        {
            DataRow row = Store.Tables.Contains(book) ? Rows(book).FirstOrDefault(r => Convert.ToString(r[field]) == value) : null;
            return row == null ? new Dictionary<string, object>() : row.Table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => row[c]);
        }

        public string GetDictCaptionByName(string book) => (string)Row("DICTS", "NAME", book)?["CAPTION"] ?? book;

        public DataTable GetSprTableSchema(int sprType) => Store.Tables[((SprTypes)sprType).ToString()].Clone();

        public long InsertRow(int sprType, DataTable table, int rowIndex)
        {
            string name = ((SprTypes)sprType).ToString();
            long code = NewKey(name);
            Insert(name, table.Rows[rowIndex])["CODE"] = code;
            return code;
        }

        public DataTable GetDictionaryRowHBDEPART(long firm, string dept) =>
            Fill(Store.Tables["HBDEPART"].Clone(), Rows("HBDEPART", "IDORG", firm).Where(r => (string)r["DEPT"] == dept));

        public void DeleteIncorrectPrefRows() { }

        public List<HelpInfo> GetHelpInfo(string file) => Rows("HELPINFO", "FILE", file).Select(r => new HelpInfo
        {
            UserControlName = (string)r["USERCONTROLNAME"],
            SubSystem = (SubSystems)Enum.Parse(typeof(SubSystems), (string)r["SUBSYSTEM"]),
            CHMFileName = (string)r["CHMFILENAME"]
        }).ToList();
    }
}
