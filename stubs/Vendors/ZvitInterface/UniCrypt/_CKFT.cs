// Stands in for the device crypto library's _CKFT (ZvitInterface.UniCrypt): the PKCS#11 token flags.
using System;

namespace ZvitInterface.UniCrypt
{
    [Flags]
    public enum _CKFT : uint
    {
        CKF_USER_PIN_LOCKED = 0x00040000
    }
}
