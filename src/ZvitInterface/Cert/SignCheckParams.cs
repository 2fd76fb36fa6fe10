namespace ZvitInterface.Cert
{
    /// <summary>Parameters of the signature check for one key type; read by the server's signing code.</summary>
    public class SignCheckParams
    {
    }
}
