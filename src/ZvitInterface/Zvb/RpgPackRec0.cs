namespace ZvitInterface.Zvb
{
    /// <summary>Package record header (tPackRec0); not restored. It has no fields, so its body is skipped.</summary>
    public class RpgPackRec0
    {
    }
}
