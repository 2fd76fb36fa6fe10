namespace ZvitInterface.Zvb
{
    /// <summary>Package record (tPackRec); not restored. It has no fields, so its body is skipped.</summary>
    public class RpgPackRec
    {
    }
}
