using ZvitData;

namespace ZvitInterface
{
    /// <summary>Mail settings of the firms.</summary>
    public interface IZMail
    {
        void SaveMailSettings(MailAddrBookDS.MAILSERVERSDataTable table);

        /// <summary>Brings stored settings of ukr.net mail servers up to date.</summary>
        void CorrectUkrNetServers();

        /// <summary>Receives a firm's incoming correspondence for a user; true when it was received.</summary>
        bool ReceiveCorrespondence(long orgCode, long user);
    }
}
