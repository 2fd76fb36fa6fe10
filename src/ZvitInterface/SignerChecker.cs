namespace ZvitInterface
{
    /// <summary>The firm whose signers are checked when a tax invoice is signed.</summary>
    public class SignerChecker
    {
        public SignerChecker(long orgId, string edrpou)
        {
            OrgId = orgId;
            Edrpou = edrpou;
        }

        public long OrgId { get; }

        public string Edrpou { get; }
    }
}
