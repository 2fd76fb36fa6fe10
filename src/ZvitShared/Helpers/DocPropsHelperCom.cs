using System.IO;
using ZvitInterface;

namespace ZvitShared.Helpers
{
    /// <summary>Document properties read for the COM clients.</summary>
    public static class DocPropsHelperCom
    {
        /// <summary>
        /// The text of the receipt (protocol) file an operation names; null when there is none.
        /// </summary>
        public static string GetDocKVTInfo(long formCode, string protoPath, DocSendStt status)
        {
            if (string.IsNullOrEmpty(protoPath) || !File.Exists(protoPath))
                return null;
            return File.ReadAllText(protoPath);
        }
    }
}
