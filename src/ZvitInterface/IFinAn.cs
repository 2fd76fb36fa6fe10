namespace ZvitInterface
{
    /// <summary>Financial analysis reports.</summary>
    public interface IFinAn
    {
        /// <summary>The menu image of a subsystem's report.</summary>
        byte[] GetReportImage(SubSystems subSystem);
    }
}
