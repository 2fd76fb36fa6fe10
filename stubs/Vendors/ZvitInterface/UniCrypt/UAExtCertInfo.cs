// Stands in for the device crypto library's UAExtCertInfo (ZvitInterface.UniCrypt): the fields read from a certificate.
using System;

namespace ZvitInterface.UniCrypt
{
    public struct UAExtCertInfo
    {
        public string subjectKeyIdentifier;
        public string authorityKeyIdentifier;
        public string serialNumber;
        public string EDRPOU;
        public string DRFO;
        public string Name;
        public string OrganizationalUnitName;
        public string Email;
        public string issuer;
        public DateTime GetDateBeg;
        public DateTime GetDateEnd;
        public KeyUsage KeyUsage;
        // The signer's role: 0 director, 1 accountant, 2 seal (KeyType.Sign), 3 employee.
        public int Type;
    }
}
