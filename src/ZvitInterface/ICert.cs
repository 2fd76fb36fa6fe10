using System.Data;
using ZvitData;

namespace ZvitInterface
{
    /// <summary>The certificate registry kept by the server.</summary>
    public interface ICert
    {
        CertDS.CERTIFDataTable GetCertBySerial(string serial, CertAppointment appointment);

        /// <summary>Owner name and request type of a certificate request, by key serial (null if none).</summary>
        object[] GetOwnerInfoBySerial(string serial);

        CertReqInfo GetCertReqInfoBySerial(string serial);

        CertDS.CERTIFDataTable GetCertReestrWithoutCCSwitch(string drfo, string edrpou);

        void SaveCertReestr(CertDS.CERTIFDataTable table);
    }
}
