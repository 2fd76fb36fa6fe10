namespace ZvitInterface
{
    /// <summary>The program's usage statistics, sent once a day per firm.</summary>
    public interface ILinkNumber
    {
        bool SendOSDayStat(long user, string edrpou, string dept, string osName, string hwid, string cpuId, string netId);
    }
}
