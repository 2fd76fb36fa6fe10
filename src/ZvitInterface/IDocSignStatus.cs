using ZvitInterface.Cert;

namespace ZvitInterface
{
    /// <summary>Signature status of documents.</summary>
    public interface IDocSignStatus
    {
        /// <summary>Parameters of the signature check for a key type (ACSKType number).</summary>
        SignCheckParams LoadChkParams(int keyType);
    }
}
