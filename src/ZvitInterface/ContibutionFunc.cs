namespace ZvitInterface
{
    /// <summary>Kinds of contribution (single social contribution) forms.</summary>
    public static class ContibutionFunc
    {
        /// <summary>The yearly contribution report (character code ESVY...).</summary>
        public static bool IsContributionFormYrl(long formCode)
        {
            return NaklFunction.CharCode(formCode).StartsWith("ESVY");
        }
    }
}
