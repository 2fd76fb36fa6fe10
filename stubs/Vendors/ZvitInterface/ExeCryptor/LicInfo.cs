// Stands in for the ExeCryptor protector's licence info (ZvitInterface.ExeCryptor.LicInfo): no licence is held, and the code reads none of it.
namespace ZvitInterface.ExeCryptor
{
    public class LicInfo
    {
    }
}
