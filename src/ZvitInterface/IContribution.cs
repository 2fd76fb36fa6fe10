namespace ZvitInterface
{
    /// <summary>Contribution (social tax) reports.</summary>
    public interface IContribution
    {
        /// <summary>Converts contribution data restored from an older version.</summary>
        void LogConvert();
    }
}
