namespace ZvitInterface.Zvb
{
    /// <summary>Firm record, first extension (tFirm1); no field of it is restored. It has no fields, so its body is skipped.</summary>
    public class RpgPackFirm1
    {
    }
}
