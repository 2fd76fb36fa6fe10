using System.Runtime.InteropServices;

namespace DMF.Document.Script.VB
{
    /// <summary>The script data set as handed to COM clients (the 1C side).</summary>
    [ComVisible(true)]
    public class ZDataset
    {
        private readonly ZPlusDataSet _Data;

        public ZDataset(ZPlusDataSet data)
        {
            _Data = data;
        }
    }
}
