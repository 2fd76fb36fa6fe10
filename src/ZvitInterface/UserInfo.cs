using System;

namespace ZvitInterface
{
    /// <summary>Who holds a client session: user, computer and firm.</summary>
    [Serializable]
    public class UserInfo
    {
        public string userName { get; set; }

        public string computerName { get; set; }

        public string orgEDRPOU { get; set; }

        public string orgDEPT { get; set; }
    }
}
