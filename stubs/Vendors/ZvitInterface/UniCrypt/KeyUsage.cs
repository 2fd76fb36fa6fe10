// Stands in for the device crypto library's KeyUsage (ZvitInterface.UniCrypt): what a certificate's key is for.
using System;

namespace ZvitInterface.UniCrypt
{
    [Flags]
    public enum KeyUsage
    {
        EncKeyUsage = 1,
        SignKeyUsage = 2,
        // Older names of the same two uses.
        Use = EncKeyUsage,
        DigSign = SignKeyUsage
    }
}
