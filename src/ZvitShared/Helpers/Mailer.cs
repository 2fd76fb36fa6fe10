using DMF.Config;
using ZvitInterface;

namespace ZvitShared.Helpers
{
    /// <summary>Mail exchange of a session's firm.</summary>
    public class Mailer
    {
        private readonly Ctx _Ctx;

        public Mailer(Ctx ctx)
        {
            _Ctx = ctx;
        }

        /// <summary>
        /// Receives the firm's incoming correspondence through the server's mail service, for the
        /// session's user. True when the mail was received.
        /// </summary>
        public bool COM_ReceiveCorrespondence()
        {
            return DMFEnvironment.GetObject<IZMail>().ReceiveCorrespondence(_Ctx.OrgID, _Ctx.UserID);
        }
    }
}
