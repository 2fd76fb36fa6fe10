using System.Data;
using System.Linq;
using System.Runtime.InteropServices;

namespace DMF.Document.Script.VB
{
    /// <summary>
    /// The script data set as handed to COM clients (the 1C side): its field names, and the fields
    /// of its current row read and set by name.
    /// </summary>
    [ComVisible(true)]
    public class ZDataset
    {
        private readonly ZPlusDataSet _Data;

        public ZDataset(ZPlusDataSet data)
        {
            _Data = data;
        }

        public string[] FieldNames => _Data.GetDataSet().Tables[0].Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();

        public object GetField(string name) => _Data.CurrentRow[name];

        public void SetField(string name, object value) => _Data.CurrentRow[name] = value;
    }
}
