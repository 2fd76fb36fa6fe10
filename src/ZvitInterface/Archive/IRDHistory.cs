using ZvitData;

namespace ZvitInterface.Archive
{
    /// <summary>History of archived cards.</summary>
    public interface IRDHistory
    {
        RepDS.CARDDataTable GetRDCard_History(long cardCode);
    }
}
