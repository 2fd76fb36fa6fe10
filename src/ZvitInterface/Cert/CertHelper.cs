using System.Security.Cryptography.X509Certificates;

namespace ZvitInterface.Cert
{
    public static class CertHelper
    {
        /// <summary>The certificate's serial number, the second key of the registry (the key id when it has none).</summary>
        public static string GetAltSerial(byte[] certData, string keyId)
        {
            string serial = new X509Certificate2(certData).SerialNumber;
            return string.IsNullOrEmpty(serial) ? keyId : serial;
        }
    }
}
