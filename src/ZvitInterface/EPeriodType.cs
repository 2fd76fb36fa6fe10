namespace ZvitInterface
{
    /// <summary>Reporting period type. The numbers are the ones stored in PERTYPE.</summary>
    public enum EPeriodType
    {
        None = -1,
        Month = 0,
        Quarter = 10,
        HalfYear = 20,
        NineMonth = 25,
        Year = 30
    }
}
