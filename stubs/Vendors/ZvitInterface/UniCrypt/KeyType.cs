// Stands in for the device crypto library's KeyType (ZvitInterface.UniCrypt): the signer role numbers.
namespace ZvitInterface.UniCrypt
{
    public static class KeyType
    {
        // The organisation's seal.
        public const int Sign = 2;
    }
}
