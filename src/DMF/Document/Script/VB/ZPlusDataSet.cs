using System.Data;

namespace DMF.Document.Script.VB
{
    /// <summary>A data set for document scripts: one table read through a record cursor.</summary>
    public class ZPlusDataSet
    {
        private readonly DataSet _DataSet;
        private int _Position;
        private bool _BOF;
        private bool _EOF;

        /// <summary>Takes the table's data set, or puts the table into a new one.</summary>
        public ZPlusDataSet(DataTable table)
        {
            _DataSet = table.DataSet;
            if (_DataSet == null)
            {
                _DataSet = new DataSet();
                _DataSet.Tables.Add(table);
            }
            ReSetBOFAndEOF();
        }

        public DataSet GetDataSet()
        {
            return _DataSet;
        }

        /// <summary>Puts the cursor on the first record; an empty table is at both BOF and EOF.</summary>
        public void ReSetBOFAndEOF()
        {
            _Position = 0;
            _BOF = _EOF = _DataSet.Tables[0].Rows.Count == 0;
        }
    }
}
