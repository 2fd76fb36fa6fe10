using ZvitData;

namespace ZvitInterface.Archive
{
    /// <summary>The documents archive: where an archived card's data lives and its journal there.</summary>
    public interface IArchive
    {
        /// <summary>Connection (storage path) the next calls read from.</summary>
        string pathConn { get; set; }

        string GetPathforDoc(long cardCode, ref bool dataFileExists);

        DocJournalDS.CARDJOURNALOPERDataTable GetCardJournalOper(long cardCode, bool withData);
    }
}
