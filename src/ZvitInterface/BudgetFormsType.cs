namespace ZvitInterface
{
    /// <summary>Which budget forms are listed.</summary>
    public enum BudgetFormsType
    {
        All = 0,
        Years = 1,
        Quarters = 2
    }
}
