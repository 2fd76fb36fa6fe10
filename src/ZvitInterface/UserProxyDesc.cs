/*
 * Holds one user's proxy address, login and password as settable strings, together with a
 * ProxyUsageVariant choice.
 */
namespace ZvitInterface
{
    /// <summary>A user's proxy settings.</summary>
    public class UserProxyDesc
    {
        public string Url { get; set; }

        public string Login { get; set; }

        public string Pass { get; set; }

        public ProxyUsageVariant UseProxyVar { get; set; }
    }
}
