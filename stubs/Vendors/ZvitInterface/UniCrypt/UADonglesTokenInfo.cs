// Stands in for the device crypto library's UADonglesTokenInfo (ZvitInterface.UniCrypt): one attached key carrier (token) as its slot describes it.
// Equality is the value equality of the fields; Equals and GetHashCode stay as ValueType has them.
#pragma warning disable CS0660, CS0661
namespace ZvitInterface.UniCrypt
{
    public struct UADonglesTokenInfo
    {
        public string ProviderName;
        public uint SlotId;
        public string SlotDescription;
        public string TokenManufacturerID;
        public string TokenLabel;
        public string TokenSerialNumber;
        public _CKFT TokenFlags;
        public bool IsStationary;
        // The carrier keeps its keys under names.
        public bool NamedKeys;

        public bool UseNamedKeys()
        {
            return NamedKeys;
        }

        // The program compares a carrier with null (a lifted comparison: never equal).
        public static bool operator ==(UADonglesTokenInfo a, UADonglesTokenInfo b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(UADonglesTokenInfo a, UADonglesTokenInfo b)
        {
            return !a.Equals(b);
        }
    }
}
