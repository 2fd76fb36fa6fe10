// Stands in for the device crypto library's UADongleId (ZvitInterface.UniCrypt): what names one carrier (provider, slot, serial).
namespace ZvitInterface.UniCrypt
{
    public struct UADongleId
    {
        public string ProviderName;
        public uint SlotId;
        public string TokenSerialNumber;

        public static UADongleId FromInfo(UADonglesTokenInfo info)
        {
            return new UADongleId { ProviderName = info.ProviderName, SlotId = info.SlotId, TokenSerialNumber = info.TokenSerialNumber };
        }
    }
}
