namespace ZvitInterface
{
    /// <summary>Proxy authentication kind (USERS.AUTHTYPE; null means Auto).</summary>
    public enum ProxyAuthType
    {
        Auto = 0
    }

    /// <summary>Whether a proxy is used (USERS.PX). DoNotUse is 0, the byte written when there is no proxy.</summary>
    public enum ProxyUsageVariant
    {
        DoNotUse = 0,
        Global = 1
    }
}
