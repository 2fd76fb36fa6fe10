/*
 * Tests the Active Directory connection checks against the local LDAP directory described below.
 * The checks covered are ExecuteTest's answer at each stage of failure and on success, the LDAPS
 * certificate check on dates, key usage and host name, trimming of the target host, credential
 * binds through LdapKerberosClient, and a WIA scan with no device attached. Certificate files are
 * read from fixed paths, and one test runs openssl from the PATH to make a certificate signed by
 * the directory's test CA.
 */
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Xunit;
using ZvitClientInterface.Security.ActiveDirectory;

namespace ZvitClientInterface.Tests
{
    /// <summary>
    /// The directory is the slapd that .ci/slapd.sh sets up: zvit.test (LDAP 10389, LDAPS 10636), closed.test
    /// (visible, not readable), other.test (no such naming context), and on 10390 one that refuses anonymous binds;
    /// nothing listens on 10391.
    /// </summary>
    public class AdTests
    {
        /// <summary>
        /// The valid-certificate case loads this file, so it must be where the directory setup
        /// writes the server certificate.
        /// </summary>
        private const string ServerCertificate = "/var/lib/zvit-ldap/server.crt";

        /// <summary>
        /// Each row gives a domain, port and connection type, and the expected ending of the
        /// message; the one for success is "виконано успішно".
        /// </summary>
        [Theory]
        [InlineData(" ", 0, 0, "Заповніть поля: «Домен», «Порт»")]
        [InlineData("zvit.test", 636, 0, "Сервер недоступний за вказаним портом.")]
        [InlineData("zvit", 10389, 0, "Перевірте правильність домену та сервера AD.")]
        [InlineData("nohost.invalid", 10389, 0, "Сервер AD не знайдено за вказаним іменем.")]
        [InlineData("zvit.test", 10391, 1, "Сервер недоступний за вказаним портом.")]
        [InlineData("zvit.test", 10390, 0, "Не пройдено авторизацію за вказаними параметрами.")]
        [InlineData("other.test", 10636, 1, "Ім’я сервера не відповідає сертифікату LDAPS.")]
        [InlineData("other.test", 10389, 0, "Перевірте правильність домену та сервера AD.")]
        [InlineData("closed.test", 10389, 0, "Недостатньо прав для виконання запиту до каталогу.")]
        [InlineData("zvit.test", 10389, 0, "виконано успішно")]
        [InlineData("zvit.test", 10636, 1, "виконано успішно")]
        public void ExecuteTest_AnswersAtEachStage(string domain, int port, short connType, string message)
        {
            var result = AdConnectionValidator.ExecuteTest(domain, port, connType);
            // Only the ending of the message is compared, so any text before the stage message
            // does not matter.
            Assert.EndsWith(message, result.Message);
            // IsSuccess must be true on both success rows and false on every failure row.
            Assert.Equal(message == "виконано успішно", result.IsSuccess);
        }

        [Fact]
        public void ValidateLdapsCertificate_ChecksDatesUsageAndName()
        {
            var good = new X509Certificate2(ServerCertificate);
            var data = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data", "Ad");
            // A certificate that passes leaves the out message null.
            Assert.True(AdConnectionValidator.ValidateLdapsCertificate(good, "zvit.test", out string message));
            Assert.Null(message);
            Assert.False(AdConnectionValidator.ValidateLdapsCertificate(good, "other.test", out message));
            Assert.EndsWith("Ім’я сервера не відповідає сертифікату LDAPS.", message);
            Assert.False(AdConnectionValidator.ValidateLdapsCertificate(new X509Certificate2(Path.Combine(data, "expired.cer")), "zvit.test", out message));
            Assert.EndsWith("Перевірте сертифікат сервера.", message);
            // Signed by the trusted test CA, valid, with the right name, but for client authentication only.
            string clientAuth = Path.Combine(TestEnv.TempDir("ad"), "clientauth.crt");
            // WaitForExit makes sure the file is written before it is loaded. The name and dates
            // are right, so the refusal checked below can only come from the clientAuth extended
            // key usage.
            System.Diagnostics.Process.Start("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout /dev/null -out " + clientAuth + " -days 30 -subj /CN=zvit.test"
                + " -CA /var/lib/zvit-ldap/ca.crt -CAkey /var/lib/zvit-ldap/ca.key -addext subjectAltName=DNS:zvit.test -addext extendedKeyUsage=clientAuth").WaitForExit();
            Assert.False(AdConnectionValidator.ValidateLdapsCertificate(new X509Certificate2(clientAuth), "zvit.test", out message));
            Assert.EndsWith("Перевірте сертифікат сервера.", message);
        }

        [Fact]
        public void ResolveTargetHost_FallsBackToTheDomain()
        {
            Assert.Equal("zvit.test", AdConnectionValidator.ResolveTargetHost(" zvit.test "));
        }

        [Fact]
        public void TryConnectLDAP_ChecksTheCredentials()
        {
            TestEnv.Run(() =>
            {
                // Connection type 1 goes with the LDAPS port and 0 with plain LDAP. The wrong
                // password on the next line must make the bind fail.
                Assert.True(LdapKerberosClient.TryConnectLDAP("zvit.test", 10636, new NetworkCredential("tester", "Tester-1", "zvit.test"), 1));
                Assert.False(LdapKerberosClient.TryConnectLDAP("zvit.test", 10389, new NetworkCredential("tester", "wrong", "zvit.test"), 0));
                // With no time for Kerberos, the NTLM fallback binds over LDAPS as configured.
                TestEnv.Server.SetSetting("KerberosTimeout", 0);
                Assert.True(LdapKerberosClient.TryConnectLDAP("zvit.test", 10636, new NetworkCredential("tester", "Tester-1", "zvit.test"), 1));
            });
        }

        /// <summary>
        /// CommonDialog.ShowSelectDevice throws a COMException with the no-device code, and Scan is
        /// expected to turn that into null.
        /// </summary>
        [Fact]
        public void WiaScan_WithoutDeviceGivesNull()
        {
            // WIA's select dialog answers "no device" on this machine; Scan(id) and GetDevices need Windows' WIA.
            Assert.Null(WIAScanner.Scan());
        }
    }
}
