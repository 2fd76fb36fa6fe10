/*
 * Checks a user's credentials by binding to an LDAP server, first with Kerberos under a configured
 * timeout and then, if that attempt fails in any way, with NTLM. TryConnectLDAP drives both
 * attempts and logs each failure. The Kerberos connection comes from AdConnectionValidator and is
 * disposed as soon as the bind succeeds. When connType is 1 both attempts use LDAPS with the
 * shared certificate check.
 */
using System;
using System.Net;
using System.DirectoryServices.Protocols;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using ZvitInterface;

namespace ZvitClientInterface.Security.ActiveDirectory
{
    public static class LdapKerberosClient
    {
        /// <summary>
        /// Returns true when the Kerberos bind succeeds, or when it fails and the NTLM bind then
        /// succeeds; false only when both fail.
        /// </summary>
        public static bool TryConnectLDAP(string server, int ldapPort, NetworkCredential credential, Int16 connType)
        {
            // Read once and used both as the LDAP operation timeout and as the wall-clock limit
            // around the bind.
            int timeoutSec = ObjHelper.GetGlobalConfig.GetKerberosConnectionTimeout();
            bool kerberosFailed = false;
            try
            {
                // GetResult rethrows the original exception rather than an AggregateException, so
                // the typed catches below see TimeoutException or LdapException directly.
                var nc = TryConnectKerberosAsync(server, ldapPort, credential, timeoutSec, connType).GetAwaiter().GetResult();
                // The connection only shows that binding worked and is disposed at once.
                try { }
                finally { nc?.Dispose(); }
            }
            catch (TimeoutException toex)
            {
                kerberosFailed = true;
                DMF.Config.Logger.LogException("LDAP connection; ", toex, string.Format("LDAP Kerberos connection and bind timed out after {0} sec.", timeoutSec));
            }
            catch (LdapException ldap_exc)
            {
                kerberosFailed = true;
                string errorMessage = ldap_exc.ServerErrorMessage ?? string.Empty;
                string exceptionMessage = ldap_exc.Message;
                DMF.Config.Logger.LogException("LDAP Kerberos connection; ", ldap_exc, exceptionMessage + ": " + errorMessage);
            }
            catch (Exception ex)
            {
                kerberosFailed = true;
                DMF.Config.Logger.LogException("LDAP Kerberos connection; Exception ", ex, string.Format("LDAP Kerberos connection failed after {0} sec.", timeoutSec));
            }

            if (kerberosFailed)
            {
                DMF.Config.Logger.LogTrace("", "Kerberos connection failed for user: " + credential.UserName + ". Attempting NTLM authentication...");
                // The NTLM attempt keeps connType, so LDAPS binds over the checked secure channel too.
                if (TryConnectNTLM(new LdapDirectoryIdentifier(server, ldapPort), credential, server, connType))
                    DMF.Config.Logger.LogTrace("", "LDAP NTLM authentication succeeded for user: " + credential.UserName + ".");
                else
                {
                    DMF.Config.Logger.LogTrace("", "LDAP NTLM authentication failed for user: " + credential.UserName + ".");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the blocking Bind on a thread-pool task and races it against a delay of timeoutSec
        /// seconds, e.g. 10 gives 10000 ms; returns the bound connection, which the caller must
        /// dispose.
        /// </summary>
        private static async Task<LdapConnection> TryConnectKerberosAsync(string server, int ldapPort, NetworkCredential credential, int timeoutSec, Int16 connType)
        {
            var connection = AdConnectionValidator.CreateKerberosConnection(server, ldapPort, connType, timeoutSec);
            var bindTask = Task.Run(() => { connection.Bind(credential); });
            var timeoutTask = Task.Delay(timeoutSec * 1000);

            var completedTask = await Task.WhenAny(bindTask, timeoutTask).ConfigureAwait(false);
            if (completedTask != bindTask)
            {
                // The connection is disposed while the bind may still be running; the pending task
                // is left to finish on its own.
                connection?.Dispose();
                // Reading the exception marks a late bind failure as observed, so it does not
                // surface later as an unobserved task exception.
                bindTask.ContinueWith(t => { var unused = t.Exception; },
                    TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
                throw new TimeoutException(string.Format("LDAP bind timed out after {0} sec.", timeoutSec));
            }

            // Awaiting the finished task rethrows any bind exception to the caller.
            await bindTask.ConfigureAwait(false);
            return connection;
        }

        /// <summary>
        /// NTLM bind with the given credential, a fixed 5-second timeout and the same LDAPS
        /// certificate check when connType is 1; any failure is logged and turned into false.
        /// </summary>
        private static bool TryConnectNTLM(LdapDirectoryIdentifier identifier, NetworkCredential credential, string server, Int16 connType)
        {
            using (var connection = new LdapConnection(identifier))
            {
                try
                {
                    connection.AuthType = AuthType.Ntlm;
                    connection.SessionOptions.ProtocolVersion = 3;
                    connection.Timeout = new TimeSpan(0, 0, 5);
                    connection.Credential = credential;
                    if (connType == 1)
                    {
                        connection.SessionOptions.SecureSocketLayer = true;
                        connection.SessionOptions.VerifyServerCertificate = delegate (LdapConnection ldapConn, X509Certificate cert)
                        {
                            string failureMessage;
                            return AdConnectionValidator.ValidateLdapsCertificate(cert, server, out failureMessage);
                        };
                    }
                    connection.Bind();
                }
                catch (Exception exc)
                {
                    DMF.Config.Logger.LogException("LDAP NTLM connection; ", exc, "LDAP NTLM connection failed for user: " + credential.UserName + ".  " + exc.Message);
                    return false;
                }
                return true;
            }
        }
    }
}
