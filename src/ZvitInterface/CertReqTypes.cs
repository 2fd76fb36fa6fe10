/*
 * Numbers the certificate request kinds as 16-bit values from 1 to 24 with no gaps; the first
 * twelve come in fours (plain, FAST, BUCH, EMPLOYEE) for FULL_SIGN, ONLINE_SIGN and PROXY_SIGN,
 * and the rest come in threes (Sign, Crypt, Uni) for Corporact, FOP, Factory and Employee.
 */
namespace ZvitInterface
{
    /// <summary>Kinds of certificate requests (CERTREQ.REQTYPE).</summary>
    public enum CertReqTypes : short
    {
        CERT_REQTYPE_FULL_SIGN = 1,
        CERT_REQTYPE_FULL_SIGN_FAST = 2,
        CERT_REQTYPE_FULL_SIGN_BUCH = 3,
        CERT_REQTYPE_FULL_SIGN_EMPLOYEE = 4,
        CERT_REQTYPE_ONLINE_SIGN = 5,
        CERT_REQTYPE_ONLINE_SIGN_FAST = 6,
        CERT_REQTYPE_ONLINE_SIGN_BUCH = 7,
        CERT_REQTYPE_ONLINE_SIGN_EMPLOYEE = 8,
        CERT_REQTYPE_PROXY_SIGN = 9,
        CERT_REQTYPE_PROXY_SIGN_FAST = 10,
        CERT_REQTYPE_PROXY_SIGN_BUCH = 11,
        CERT_REQTYPE_PROXY_SIGN_EMPLOYEE = 12,
        CorporactSign = 13,
        CorporactCrypt = 14,
        CorporactUni = 15,
        FOPSign = 16,
        FOPCrypt = 17,
        FOPUni = 18,
        FactorySign = 19,
        FactoryCrypt = 20,
        FactoryUni = 21,
        EmployeeSign = 22,
        EmployeeCrypt = 23,
        EmployeeUni = 24
    }
}
