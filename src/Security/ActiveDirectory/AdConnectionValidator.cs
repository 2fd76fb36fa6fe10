/*
 * Checks whether Active Directory connection settings work, step by step, and builds the LDAP
 * connections those checks and the Kerberos client use. ExecuteTest validates the inputs and picks
 * a target host, either through DsGetDcName or from the domain itself. It then resolves that host
 * through DNS and probes TCP on the port before handing over to ExecuteLdapSession, which binds
 * and runs two directory reads; the first failing step decides the returned message. For LDAPS
 * each connection sends the server certificate through ValidateLdapsCertificate, which checks
 * validity period, Server Authentication usage, chain and host name in that order.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.DirectoryServices.Protocols;
using DMF.Config;

namespace ZvitClientInterface.Security.ActiveDirectory
{
    public static class AdConnectionValidator
    {
        /// <summary>
        /// Used for the DNS lookup and for each TCP connect attempt only when LDAPS is selected;
        /// plain LDAP uses the shorter precheck values below.
        /// </summary>
        private static readonly TimeSpan DnsTimeout = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan TcpTimeout = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Applied as the LdapConnection timeout by CreateConnection, so it bounds the bind and
        /// each search request of the test session.
        /// </summary>
        private static readonly TimeSpan LdapOperationTimeout = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Limits how long chain building may spend fetching certificates from URLs listed in the
        /// certificate being checked.
        /// </summary>
        private static readonly TimeSpan CertificateUrlRetrievalTimeout = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Shorter DNS and TCP limits used when connType is anything other than 1, that is for
        /// plain LDAP.
        /// </summary>
        private static readonly TimeSpan LdapPrecheckDnsTimeout = TimeSpan.FromMilliseconds(500);
        private static readonly TimeSpan LdapPrecheckTcpTimeout = TimeSpan.FromMilliseconds(700);
        /// <summary>
        /// Compared against each OID in the certificate's extended key usage extension, which is
        /// itself looked up by the OID below.
        /// </summary>
        private const string ServerAuthOid = "1.3.6.1.5.5.7.3.1";
        private const string EkuExtensionOid = "2.5.29.37";
        /// <summary>
        /// The labels of the empty fields are appended to this prefix, joined by a comma and a
        /// space.
        /// </summary>
        private const string RequiredFieldsMessagePrefix = "Не заповнено обов’язкові параметри підключення до Active Directory. Заповніть поля: ";
        private const string ServerOrDomainError = "Не вдалося виконати перевірку підключення до Active Directory. Перевірте правильність домену та сервера AD.";
        private const string ServerNotFoundError = "Не вдалося виконати перевірку підключення до Active Directory. Сервер AD не знайдено за вказаним іменем.";
        private const string ServerPortUnavailableError = "Не вдалося виконати перевірку підключення до Active Directory. Сервер недоступний за вказаним портом.";
        private const string AuthError = "Не вдалося виконати перевірку підключення до Active Directory. Не пройдено авторизацію за вказаними параметрами.";
        private const string LdapsCertificateError = "Не вдалося виконати перевірку підключення до Active Directory. Не вдалося встановити захищене з’єднання LDAPS. Перевірте сертифікат сервера.";
        private const string LdapsCertificateNameError = "Не вдалося виконати перевірку підключення до Active Directory. Ім’я сервера не відповідає сертифікату LDAPS.";
        private const string DirectoryReadPermissionError = "Не вдалося виконати перевірку підключення до Active Directory. Недостатньо прав для виконання запиту до каталогу.";
        private const string TestRequestError = "Не вдалося виконати перевірку підключення до Active Directory. З’єднання встановлено, але тестовий запит до каталогу не виконано.";

        /// <summary>
        /// Flags for DsGetDcName: require a domain controller that runs a directory service, and
        /// return its DNS-style name rather than a NetBIOS one.
        /// </summary>
        private const int DsDirectoryServiceRequired = 0x00000010;
        private const int DsReturnDnsName = unchecked((int)0x40000000);

        /// <summary>
        /// Win32 domain controller locator; on success it allocates the returned buffer, which has
        /// to be released with NetApiBufferFree.
        /// </summary>
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int DsGetDcName(
            string computerName,
            string domainName,
            IntPtr domainGuid,
            string siteName,
            int flags,
            out IntPtr domainControllerInfo);

        [DllImport("Netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        /// <summary>
        /// Builds an unbound connection that uses Negotiate, with the current user's credentials
        /// when Bind is called without arguments, follows no referrals and speaks LDAP v3. connType
        /// 1 switches on SSL; any other value leaves plain LDAP. The caller owns and must dispose
        /// the connection.
        /// </summary>
        public static LdapConnection CreateConnection(string serverFqdn, int port, short connType)
        {
            // Marks the name as a fully qualified DNS host name and asks for a connection-oriented
            // TCP session rather than UDP.
            var id = new LdapDirectoryIdentifier(serverFqdn, port, true, false);
            var conn = new LdapConnection(id)
            {
                AuthType = AuthType.Negotiate,
                Timeout = LdapOperationTimeout
            };
            conn.SessionOptions.ReferralChasing = ReferralChasingOptions.None;
            conn.SessionOptions.ProtocolVersion = 3;

            if (connType == 1)
            {
                conn.SessionOptions.SecureSocketLayer = true;
                // Returning null offers no client certificate during the TLS handshake.
                conn.SessionOptions.QueryClientCertificate = delegate (LdapConnection ldapConn, byte[][] trustedCAs) { return null; };
                // The failure text is dropped here; ExecuteLdapSession replaces this callback with
                // one that keeps it.
                conn.SessionOptions.VerifyServerCertificate = delegate (LdapConnection ldapConn, X509Certificate cert)
                {
                    string failureMessage;
                    return ValidateLdapsCertificate(cert, serverFqdn, out failureMessage);
                };
            }

            return conn;
        }

        /// <summary>
        /// Same setup as CreateConnection but with Kerberos authentication and a caller-chosen
        /// timeout in seconds, e.g. 10 gives a 10-second operation limit; intended for binds with
        /// explicit credentials.
        /// </summary>
        public static LdapConnection CreateKerberosConnection(string serverFqdn, int port, short connType, int timeoutSec)
        {
            var id = new LdapDirectoryIdentifier(serverFqdn, port, true, false);
            var connection = new LdapConnection(id);
            connection.AuthType = AuthType.Kerberos;
            connection.Timeout = TimeSpan.FromSeconds(timeoutSec);
            connection.SessionOptions.ProtocolVersion = 3;
            connection.SessionOptions.ReferralChasing = ReferralChasingOptions.None;

            if (connType == 1)
            {
                connection.SessionOptions.SecureSocketLayer = true;
                connection.SessionOptions.QueryClientCertificate = delegate (LdapConnection ldapConn, byte[][] trustedCAs) { return null; };
                connection.SessionOptions.VerifyServerCertificate = delegate (LdapConnection ldapConn, X509Certificate cert)
                {
                    string failureMessage;
                    return ValidateLdapsCertificate(cert, serverFqdn, out failureMessage);
                };
            }

            return connection;
        }

        // Выполняет проверку параметров подключения к AD на сервере.
        public static AdCheckResult ExecuteTest(string domain, int port, short connType)
        {
            Logger.LogTrace("AdConnectionValidator", $"Протокол: {(connType == 1 ? "LDAPS" : "LDAP")}");

            // Only connType 1 means LDAPS; every other value is treated as plain LDAP throughout
            // this method.
            bool useLdaps = connType == 1;
            var missingFields = new List<string>();

            if (string.IsNullOrWhiteSpace(domain))
            {
                missingFields.Add("«Домен»");
            }
            // Zero or negative ports count as not filled in, so both fields can be reported
            // together, e.g. a blank domain with port 0 lists both labels.
            if (port <= 0)
            {
                missingFields.Add("«Порт»");
            }

            if (missingFields.Count > 0)
            {
                string message = RequiredFieldsMessagePrefix + string.Join(", ", missingFields);
                Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {message}");
                return new AdCheckResult { IsSuccess = false, Message = message };
            }

            // Port 636 with plain LDAP is refused before any network activity and reported as the
            // port being unavailable.
            if (!useLdaps && port == 636)
            {
                Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {ServerPortUnavailableError}");
                return new AdCheckResult { IsSuccess = false, Message = ServerPortUnavailableError };
            }

            // The host becomes a domain controller found by DsGetDcName or, failing that, the
            // trimmed domain text itself.
            if (!TryResolveTargetHost(domain, out string serverFqdn))
            {
                Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {ServerOrDomainError}");
                return new AdCheckResult { IsSuccess = false, Message = ServerOrDomainError };
            }

            Logger.LogTrace("AdConnectionValidator", $"Цільовий контролер AD: {serverFqdn}");
            Logger.LogTrace("AdConnectionValidator", $"Connect endpoint: {serverFqdn}:{port}, connType={connType}");

            // LDAPS gets 2-second DNS and TCP limits, plain LDAP gets 500 ms and 700 ms.
            var dnsTimeout = useLdaps ? DnsTimeout : LdapPrecheckDnsTimeout;
            var tcpTimeout = useLdaps ? TcpTimeout : LdapPrecheckTcpTimeout;

            // Rejects single-label hosts such as corp before any DNS lookup is attempted.
            if (!IsEnoughFqdnForAd(serverFqdn))
            {
                Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {ServerOrDomainError}");
                return new AdCheckResult { IsSuccess = false, Message = ServerOrDomainError };
            }

            // 1) Разрешение FQDN (DNS)
            IPAddress[] ips;
            try
            {
                // The asynchronous lookup lets the wait below give up after the limit; a lookup
                // still running then is abandoned, not cancelled.
                var resolveTask = Dns.GetHostAddressesAsync(serverFqdn);
                // A timeout leads straight to the not-found result; Wait rethrows a lookup failure
                // as an exception, which the catch maps to the same message.
                if (!resolveTask.Wait(dnsTimeout) || resolveTask.IsFaulted)
                {
                    Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {ServerNotFoundError}");
                    return new AdCheckResult { IsSuccess = false, Message = ServerNotFoundError };
                }

                ips = resolveTask.Result;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {ServerNotFoundError}");
                return new AdCheckResult { IsSuccess = false, Message = ServerNotFoundError };
            }

            // 2) Проверка TCP доступности
            bool tcpOk = false;
            // Tries each resolved address in order and stops at the first one that accepts a TCP
            // connection within the limit; an empty address list leaves tcpOk false.
            foreach (var ip in ips)
            {
                using (var client = new System.Net.Sockets.TcpClient())
                {
                    try
                    {
                        var ar = client.BeginConnect(ip, port, null, null);
                        // A connect still pending after the timeout is abandoned and the next
                        // address is tried; disposing the client ends the attempt.
                        if (ar.AsyncWaitHandle.WaitOne(tcpTimeout))
                        {
                            // EndConnect throws if the completed attempt was refused; the catch
                            // swallows that so the loop moves to the next address.
                            client.EndConnect(ar);
                            tcpOk = true;
                            break;
                        }
                    }
                    catch
                    {
                        // продолжить перебор адресов
                    }
                }
            }

            // Reached when no address answered in time, including when DNS returned no addresses
            // at all.
            if (!tcpOk)
            {
                Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {ServerPortUnavailableError}");
                return new AdCheckResult { IsSuccess = false, Message = ServerPortUnavailableError };
            }

            // 3) LDAP/LDAPS + Bind/Auth
            var firstResult = ExecuteLdapSession(serverFqdn, domain, port, connType);
            // Only bind failures with LDAP codes 81 or 52 set CanRetry, so at most one extra
            // session runs and its result is returned as is.
            if (!firstResult.IsSuccess && firstResult.CanRetry)
            {
                Logger.LogTrace("AdConnectionValidator", "Перша спроба LDAP/LDAPS завершилась помилкою зв'язку. Виконується повторна спроба.");
                firstResult = ExecuteLdapSession(serverFqdn, domain, port, connType);
            }

            return firstResult;
        }

        /// <summary>
        /// Opens a connection and binds, then runs two reads. The first reads the root DSE
        /// namingContexts, which must contain the domain's DN when the attribute is present; the
        /// second is a base search on that DN. Returns the first failure as a message, or success
        /// when both reads complete.
        /// </summary>
        private static AdCheckResult ExecuteLdapSession(string serverFqdn, string domain, int port, short connType)
        {
            // Filled by the certificate callback below; a non-null value after a failed bind means
            // ValidateLdapsCertificate rejected the server certificate.
            string certValidationError = null;
            using (var connection = CreateConnection(serverFqdn, port, connType))
            {
                if (connType == 1)
                {
                    // Replaces the callback set by CreateConnection so the failure message reaches
                    // certValidationError through the closure; without it a certificate problem
                    // would be reported as a failed authorization.
                    connection.SessionOptions.VerifyServerCertificate = delegate (LdapConnection ldapConn, X509Certificate cert)
                    {
                        return ValidateLdapsCertificate(cert, serverFqdn, out certValidationError);
                    };
                }

                // Bind (GSSAPI/SPNEGO) / Authenticate
                try
                {
                    // No credential is passed, so Negotiate binds as the current user.
                    connection.Bind();
                }
                catch (Exception ex)
                {
                    // A certificate failure takes priority over the exception type and is returned
                    // without logging the exception.
                    if (!string.IsNullOrEmpty(certValidationError))
                        return new AdCheckResult { IsSuccess = false, Message = certValidationError };

                    var ldapEx = ex as LdapException;
                    if (ldapEx != null)
                    {
                        // LDAP result code 81 = used when the server cannot be reached (common first-attempt DC selection failure)
                        // LDAP result code 52 = DN used by the client does not exist in the directory (e.g., incorrect domain)
                        if (ldapEx.ErrorCode == 81 || ldapEx.ErrorCode == 52)
                        {
                            Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {ServerOrDomainError}");
                            return new AdCheckResult { IsSuccess = false, Message = ServerOrDomainError, CanRetry = true };
                        }
                    }

                    Logger.LogException(ex);
                    Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {AuthError}");
                    // Every other bind failure, including exceptions that are not LdapException,
                    // is reported as failed authorization.
                    return new AdCheckResult { IsSuccess = false, Message = AuthError };
                }

                // Тестовний запит до каталогу (якщо є права)
                try
                {
                    // An empty base DN with base scope reads the root DSE, which lists the naming
                    // contexts the server holds.
                    var req = new SearchRequest(string.Empty, "(objectClass=*)", SearchScope.Base, "namingContexts");
                    var resp = (SearchResponse)connection.SendRequest(req);
                    // If the response has no entries or no namingContexts attribute, the domain
                    // check is skipped and the session goes on to the next search.
                    if (resp != null && resp.Entries.Count > 0)
                    {
                        var attr = resp.Entries[0].Attributes["namingContexts"];
                        if (attr != null)
                        {
                            // Builds the domain's DN by splitting on dots, e.g. corp.example.com
                            // becomes DC=corp,DC=example,DC=com.
                            string expectedSuffix = "DC=" + string.Join(",DC=", domain.Split('.'));
                            bool found = false;
                            foreach (var value in attr)
                            {
                                var byteVal = value as byte[];
                                // Attribute values can come back as byte arrays or strings; bytes
                                // are decoded as UTF-8 before the case-insensitive comparison.
                                string strVal = byteVal != null ? System.Text.Encoding.UTF8.GetString(byteVal) : Convert.ToString(value);

                                if (string.Equals(strVal, expectedSuffix, StringComparison.OrdinalIgnoreCase))
                                {
                                    found = true;
                                    break;
                                }
                            }

                            // The server answered but holds no naming context equal to this exact
                            // DN, e.g. when the domain name has a typo.
                            if (!found)
                            {
                                Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {ServerOrDomainError}");
                                return new AdCheckResult { IsSuccess = false, Message = ServerOrDomainError };
                            }
                        }
                    }

                    // Запрос Base к корню домена (атрибут objectClass)
                    var baseDn = "DC=" + string.Join(",DC=", domain.Split('.'));
                    // Only success matters here: the response is discarded, and a failed search
                    // throws into the handlers below.
                    var req2 = new SearchRequest(baseDn, "(objectClass=*)", SearchScope.Base, "objectClass");
                    connection.SendRequest(req2);
                }
                catch (DirectoryOperationException ex2)
                {
                    // A refused read is told apart from other directory errors by the result code
                    // in the server's response.
                    if (ex2.Response != null && ex2.Response.ResultCode == ResultCode.InsufficientAccessRights)
                    {
                        Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {DirectoryReadPermissionError}");
                        return new AdCheckResult { IsSuccess = false, Message = DirectoryReadPermissionError };
                    }
                    Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {TestRequestError}");
                    return new AdCheckResult { IsSuccess = false, Message = TestRequestError };
                }
                catch (Exception ex2)
                {
                    // Any other failure during the two searches, such as a timeout or a dropped
                    // connection, maps to the generic test request message.
                    Logger.LogException(ex2);
                    Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {TestRequestError}");
                    return new AdCheckResult { IsSuccess = false, Message = TestRequestError };
                }
            }

            // Reached only when the bind and both searches finished without an early return.
            Logger.LogTrace("AdConnectionValidator", "Результати перевірки: Успішно");
            return new AdCheckResult { IsSuccess = true, Message = "Підключення до Active Directory виконано успішно" };
        }

        /// <summary>
        /// Runs its checks in order: certificate present, current time within the validity period,
        /// Server Authentication in extended key usage, chain builds, and host name found in SAN or
        /// subject common name. The first failing check sets failureMessage and returns false; only
        /// the last check uses the name-specific message.
        /// </summary>
        public static bool ValidateLdapsCertificate(X509Certificate certificate, string serverFqdn, out string failureMessage)
        {
            failureMessage = null;

            if (certificate == null)
            {
                Logger.LogTrace("AdConnectionValidator", "Отримання сертифікату: Ні");
                failureMessage = LdapsCertificateError;
                Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {failureMessage}");
                return false;
            }

            Logger.LogTrace("AdConnectionValidator", "Отримання сертифікату: Так");

            // Перетворення до X509Certificate2 (якщо вже є - використовуємо його)
            var cert2 = certificate as X509Certificate2 ?? new X509Certificate2(certificate);

            // Перевірка терміну дії
            var now = DateTime.Now;
            // NotBefore and NotAfter are read as local time, matching DateTime.Now; a
            // not-yet-valid certificate gets the same message as an expired one.
            if (now < cert2.NotBefore || now > cert2.NotAfter)
            {
                failureMessage = LdapsCertificateError;
                Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {failureMessage} (Вийшов термін дії сертифіката)");
                return false;
            }

            // Перевірка Enhanced Key Usage (призначення) - повинно містити Server Authentication (1.3.6.1.5.5.7.3.1)
            bool hasServerAuth = false;
            // The indexer gives null when the extension is absent, and the cast gives null for any
            // other extension type, so both cases leave hasServerAuth false.
            var ekuExt = cert2.Extensions[EkuExtensionOid] as X509EnhancedKeyUsageExtension;
            if (ekuExt != null)
            {
                foreach (var oid in ekuExt.EnhancedKeyUsages)
                {
                    if (oid.Value == ServerAuthOid)
                    {
                        hasServerAuth = true;
                        break;
                    }
                }
            }

            // Якщо розширення відсутні (наприклад, старі сертифікати), або не вказано - вважаємо некоректним.
            if (!hasServerAuth)
            {
                failureMessage = LdapsCertificateError;
                Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {failureMessage} (Відсутнє призначення Server Authentication OID)");
                return false;
            }

            // Валідація ланцюжка довіри (chain validation)
            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;
                chain.ChainPolicy.UrlRetrievalTimeout = CertificateUrlRetrievalTimeout;
                
                // Build returns false when no chain can be formed under this policy; the
                // individual chain status entries are not examined.
                bool chainBuilt = chain.Build(cert2);
                if (!chainBuilt)
                {
                    failureMessage = LdapsCertificateError;
                    Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {failureMessage} (Некоректний ланцюжок довіри)");
                    return false;
                }
            }

            // Перевірка імені хоста згідно Subject або Subject Alternative Name (SAN)
            bool nameMatches = true;
            // nameMatches starts true and is set false by either match below, so true at the end
            // means the host name was found nowhere; the SAN extension is looked up by its OID.
            var sanExt = cert2.Extensions["2.5.29.17"]; // Subject Alternative Name OID
            if (sanExt != null)
            {
                // Case-insensitive comparison of each entry in the formatted SAN text with the
                // whole host name.
                var sanFormatted = sanExt.Format(false);
                // Example: an entry such as DNS Name=dc1.corp.example.com is cut after the equals
                // sign and matches host dc1.corp.example.com; a wildcard entry like
                // *.corp.example.com does not, because the comparison is literal.
                if (SanContainsHost(sanFormatted, serverFqdn))
                {
                    nameMatches = false;
                }
            }
            
            // The common name is checked only when the SAN gave no match and the certificate has a
            // subject.
            if (nameMatches && !string.IsNullOrEmpty(cert2.Subject))
            {
                // Простая проверка наличия имени хоста в поле Common Name (CN)
                if (string.Equals(cert2.GetNameInfo(X509NameType.SimpleName, false), serverFqdn, StringComparison.OrdinalIgnoreCase))
                {
                    nameMatches = false;
                }
            }

            if (nameMatches)
            {
                failureMessage = LdapsCertificateNameError;
                Logger.LogTrace("AdConnectionValidator", $"Результати перевірки: Помилка - {failureMessage} (Невідповідність FQDN імені)");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Splits the formatted SAN on commas and line breaks and cuts each entry after its first
        /// equals sign or colon. The trimmed remainder is compared with the host, ignoring case; an
        /// entry with neither separator is compared whole.
        /// </summary>
        private static bool SanContainsHost(string sanFormatted, string host)
        {
            foreach (var entry in sanFormatted.Split(new[] { ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var sep = entry.IndexOfAny(new[] { '=', ':' });
                var value = (sep >= 0 ? entry.Substring(sep + 1) : entry).Trim();
                if (string.Equals(value, host, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        // Возвращает разрешенный FQDN DC/хоста для проверки доменного подключения.
        // Если DsGetDcName недоступен, пробрасывает исходный домен как запасной вариант.
        public static string ResolveTargetHost(string domain)
        {
            string resolvedHost;
            // Gives a located DC name, else the trimmed domain, else an empty string when domain
            // is null.
            return TryResolveTargetHost(domain, out resolvedHost) ? resolvedHost : (domain?.Trim() ?? string.Empty);
        }

        /// <summary>
        /// Returns false only when DsGetDcName finds nothing and the domain itself is null or
        /// blank.
        /// </summary>
        private static bool TryResolveTargetHost(string domain, out string targetHost)
        {
            targetHost = null;

            if (TryResolveDomainControllerFqdn(domain, out var dcFromDsGetDcName))
            {
                targetHost = dcFromDsGetDcName;
                return true;
            }

            targetHost = domain?.Trim();
            return !string.IsNullOrWhiteSpace(targetHost);
        }

        // Возвращает FQDN доступного контролера домена через DsGetDcName.
        // При ошибке возвращает false и оставляет решение о фолбэке вызывающему коду.
        private static bool TryResolveDomainControllerFqdn(string domain, out string dcFqdn)
        {
            dcFqdn = null;

            if (string.IsNullOrWhiteSpace(domain))
            {
                return false;
            }

            // Declared outside the try so the finally block can free whatever DsGetDcName
            // allocated, even if reading it fails.
            IntPtr buffer = IntPtr.Zero;
            try
            {
                // Null computer and site names run the locator from this machine without a site
                // preference; any nonzero status is treated as no controller found.
                var status = DsGetDcName(
                    null,
                    domain.Trim(),
                    IntPtr.Zero,
                    null,
                    DsDirectoryServiceRequired | DsReturnDnsName,
                    out buffer);

                if (status != 0 || buffer == IntPtr.Zero)
                {
                    return false;
                }

                // Copies the native structure into the managed struct, whose field order must
                // match the native layout for the right fields to be read.
                var info = Marshal.PtrToStructure<DOMAIN_CONTROLLER_INFO>(buffer);
                var dc = info.DomainControllerName;
                if (string.IsNullOrWhiteSpace(dc))
                {
                    return false;
                }

                dc = dc.Trim();
                // The locator returns the name with two leading backslashes, e.g.
                // \\dc1.corp.example.com becomes dc1.corp.example.com.
                if (dc.StartsWith("\\\\", StringComparison.Ordinal))
                {
                    dc = dc.Substring(2);
                }

                // A single-label result is refused, so the caller falls back to the domain name.
                if (!IsEnoughFqdnForAd(dc))
                {
                    return false;
                }

                dcFqdn = dc;
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
            finally
            {
                // The buffer belongs to Netapi32 and is freed with its own function, on the
                // early-return and exception paths too.
                if (buffer != IntPtr.Zero)
                {
                    NetApiBufferFree(buffer);
                }
            }
        }

        // Проверка, что FQDN содержит больше одной метки (не одиночное имя NetBIOS/домена).
        private static bool IsEnoughFqdnForAd(string serverFqdn)
        {
            if (string.IsNullOrWhiteSpace(serverFqdn))
            {
                return false;
            }

            var trimmed = serverFqdn.Trim();
            // A trailing root dot is dropped first, so corp.example.com. still passes; dc1 fails
            // with one label, and a..b fails because of its empty label.
            if (trimmed.EndsWith("."))
            {
                trimmed = trimmed.Substring(0, trimmed.Length - 1);
            }
            var labels = trimmed.Split('.');
            return labels.Length >= 2 && Array.FindIndex(labels, string.IsNullOrWhiteSpace) < 0;
        }

        /// <summary>
        /// Managed mirror of the native DOMAIN_CONTROLLER_INFOW structure; sequential layout and
        /// Unicode strings let Marshal.PtrToStructure read it, so the fields must stay in this
        /// order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DOMAIN_CONTROLLER_INFO
        {
            public string DomainControllerName;
            public string DomainControllerAddress;
            public int DomainControllerAddressType;
            public Guid DomainGuid;
            public string DomainName;
            public string DnsForestName;
            public int Flags;
            public string DcSiteName;
            public string ClientSiteName;
        }
    }
}
