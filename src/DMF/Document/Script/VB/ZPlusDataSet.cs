using System.Data;

namespace DMF.Document.Script.VB
{
    /// <summary>A data set for document scripts: one table read through a record cursor.</summary>
    public class ZPlusDataSet
    {
        private readonly DataSet _DataSet;
        private int _Position;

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

        /// <summary>The record under the cursor.</summary>
        public DataRow CurrentRow => _DataSet.Tables[0].Rows[_Position];

        /// <summary>Puts the cursor on the first record.</summary>
        public void ReSetBOFAndEOF()
        {
            _Position = 0;
        }
    }
}
