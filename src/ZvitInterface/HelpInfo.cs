namespace ZvitInterface
{
    /// <summary>Which help file belongs to a window of a subsystem.</summary>
    public class HelpInfo
    {
        public string UserControlName { get; set; }

        public SubSystems SubSystem { get; set; }

        public string CHMFileName { get; set; }
    }
}
