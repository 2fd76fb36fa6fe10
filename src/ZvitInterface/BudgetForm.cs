namespace ZvitInterface
{
    /// <summary>A budget report form chosen for export (and the card it is taken from).</summary>
    public class BudgetForm
    {
        public BudgetForm(string charcode, string name, EPeriodType perType)
        {
            this.charcode = charcode;
            this.name = name;
            this.perType = perType;
        }

        public string charcode;

        public string name;

        public EPeriodType perType;

        public long cardcode;
    }
}
