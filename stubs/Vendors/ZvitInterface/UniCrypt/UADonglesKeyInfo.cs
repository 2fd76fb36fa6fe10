// Stands in for the device crypto library's UADonglesKeyInfo (ZvitInterface.UniCrypt): one secret key on a carrier.
namespace ZvitInterface.UniCrypt
{
    public struct UADonglesKeyInfo
    {
        // The key identifier in hex: the subject key identifier of its certificate.
        public string keyId;
    }
}
