using DMF.Config;
using ZvitInterface;
using ZvitShared.MessageParsing;

namespace ZvitShared.Mechanics
{
    /// <summary>Tax invoice (D2) data kept in the document journal.</summary>
    public static class NaklManagerShared
    {
        /// <summary>
        /// The signed data of an incoming D2 document to pass on to the tax service: the journal
        /// entry's data and the file name its operation block names. False when the entry has no
        /// data or names no file.
        /// </summary>
        public static bool GetIncSignedD2SendDPAData(long cardCode, long formCode, long journalCode, out string fileName, out byte[] body)
        {
            fileName = null;
            body = DMFEnvironment.GetObject<IReps>().GetCardJournalData(journalCode);
            if (body == null)
                return false;
            string protoPath = null;
            DocOpParser.ParseOpBlock(body, false, ref fileName, ref protoPath);
            return fileName != null;
        }
    }
}
