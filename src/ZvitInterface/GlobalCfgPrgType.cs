namespace ZvitInterface
{
    /// <summary>Program type from the global configuration.</summary>
    public enum GlobalCfgPrgType
    {
    }

    /// <summary>Legislation the program works under.</summary>
    public enum CfgLaw
    {
    }

    /// <summary>Interface language.</summary>
    public enum CfgLang
    {
        cfgUA = 0
    }

    /// <summary>Kind of mail address used to send tax invoices.</summary>
    public enum MailAddrType
    {
    }
}
