namespace ZvitInterface
{
    /// <summary>
    /// How the program runs: as the desktop program itself (imMedoc) or inside the 1C accounting
    /// program (im1C), plus the product variants. The code reads the 1C mode under several names
    /// (the 1C icon set, the native look of dialogs and buttons): they are aliases of im1C.
    /// </summary>
    public enum PrgInteropMode
    {
        imMedoc = 0,
        im1C = 1,
        M1C = im1C,
        App1C = im1C,
        BS4 = im1C,
        Native = im1C,
        NativeUsed = im1C,
        Server = im1C,
        Client = im1C,
        MultyUser = im1C,
        Interactive = im1C,
        Default = im1C,
        Primary = im1C,
        Text = im1C,
        InteropOperational = im1C,
        Bank = im1C,
        SEGNO = im1C,
        ENTdesk = 2,
        SPdesktop = 3,
        ERPmedoc = 4,
        SfsUa = 5,
        Dev = 6,
        MachineToMachine = 7,
        BackgroundProcess = 8
    }
}
