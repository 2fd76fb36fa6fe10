// Stand-in for the application server's documents archive: cards moved out of the working tables (ARCHCARD: the
// card's code, its form and the storage path of the archive that holds it), their journal (ARCHJOURNALOPER) and the
// archived cards' history.
using System;
using System.Data;
using System.Linq;
using ZvitData;
using ZvitInterface.Archive;

namespace Server
{
    public partial class AppServer : IArchive, IRDHistory
    {
        private void SchemaArchive()
        {
            AddSchema("ARCHCARD", new[] { ("CODE", typeof(long)), ("FORM", typeof(long)), ("PATH", typeof(string)) });
            AddSchema("ARCHJOURNALOPER", new DocJournalDS.CARDJOURNALOPERDataTable().Columns.Cast<DataColumn>().Select(c => (c.ColumnName, c.DataType)));
        }

        public string pathConn { get; set; }

        /// <summary>The storage path of the archive that holds the card; null, and no data file, when none does.</summary>
        public string GetPathforDoc(long cardCode, ref bool dataFileExists)
        {
            DataRow card = Row("ARCHCARD", "CODE", cardCode);
            dataFileExists = card != null;
            return card?["PATH"] as string;
        }

        /// <summary>The card's journal in the archive at pathConn, in the order of its entries; their data blocks only withData.</summary>
        public DocJournalDS.CARDJOURNALOPERDataTable GetCardJournalOper(long cardCode, bool withData)
        {
            bool here = Equals(Row("ARCHCARD", "CODE", cardCode)?["PATH"], pathConn);
            DocJournalDS.CARDJOURNALOPERDataTable journal = Fill(new DocJournalDS.CARDJOURNALOPERDataTable(),
                Rows("ARCHJOURNALOPER", "CARDCODE", cardCode).Where(r => here).OrderBy(r => (long)r["CODE"]));
            if (!withData)
                foreach (DataRow row in journal.Rows)
                    row["DATAFILE"] = DBNull.Value;
            journal.AcceptChanges();
            return journal;
        }

        public RepDS.CARDDataTable GetRDCard_History(long cardCode) => Fill(new RepDS.CARDDataTable(), Rows("ARCHCARD", "CODE", cardCode));
    }
}
