namespace ZvitInterface
{
    /// <summary>Names of the program and its variants.</summary>
    public static class PrgResource
    {
        /// <summary>English name of the desktop program.</summary>
        public static string Medoc => "Desktop";

        /// <summary>English name of the program in the 1C mode.</summary>
        public static string Zvit => "Zvit";

        /// <summary>English name of the pension fund workstation.</summary>
        public static string PFUArm => "PFUArm";

        public static string PFUArmCaption => "АРМ ПФУ";

        public static string ARArmCaption => "АРМ АР";
    }
}
