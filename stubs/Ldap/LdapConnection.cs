// Stands in for System.DirectoryServices.Protocols' LdapConnection (Mono throws NotImplementedException): LDAP v3 over TCP, LDAPS over SslStream.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace System.DirectoryServices.Protocols
{
    public enum AuthType
    {
        Negotiate,
        Ntlm,
        Kerberos
    }

    public enum ReferralChasingOptions
    {
        None
    }

    public delegate X509Certificate QueryClientCertificateCallback(LdapConnection connection, byte[][] trustedCAs);

    public delegate bool VerifyServerCertificateCallback(LdapConnection connection, X509Certificate certificate);

    public class LdapDirectoryIdentifier
    {
        internal readonly string Server;
        internal readonly int Port;

        public LdapDirectoryIdentifier(string server, int portNumber)
        {
            Server = server;
            Port = portNumber;
        }

        /// <summary>
        /// Both flags are ignored and the connection is always TCP, whereas in the real class
        /// connectionless true means UDP.
        /// </summary>
        public LdapDirectoryIdentifier(string server, int portNumber, bool fullyQualifiedDnsHostName, bool connectionless)
            : this(server, portNumber)
        {
        }
    }

    public class LdapSessionOptions
    {
        /// <summary>
        /// Never read: no referral is chased here, whatever the value.
        /// </summary>
        public ReferralChasingOptions ReferralChasing { get; set; }
        public int ProtocolVersion { get; set; } = 3;
        public bool SecureSocketLayer { get; set; }
        /// <summary>
        /// Never called, so TLS never offers a client certificate; the real class asks this
        /// callback during the handshake.
        /// </summary>
        public QueryClientCertificateCallback QueryClientCertificate { get; set; }
        public VerifyServerCertificateCallback VerifyServerCertificate { get; set; }
    }

    /// <summary>
    /// Every AuthType binds with an LDAP simple bind (the directory here has no Kerberos or NTLM). A credential
    /// with a domain binds as uid=user,dc=... of that domain, one without a domain takes the user name as the DN;
    /// no credential (Windows' current user) is an anonymous bind.
    /// </summary>
    public class LdapConnection : IDisposable
    {
        private readonly LdapDirectoryIdentifier _identifier;
        private TcpClient _client;
        private Stream _stream;
        private int _messageId;

        public LdapConnection(LdapDirectoryIdentifier identifier)
        {
            _identifier = identifier;
        }

        public AuthType AuthType { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);
        public LdapSessionOptions SessionOptions { get; } = new LdapSessionOptions();
        public NetworkCredential Credential { private get; set; }

        public void Bind() => Bind(Credential);

        public void Bind(NetworkCredential credential)
        {
            string name = credential == null ? "" : string.IsNullOrEmpty(credential.Domain) ? credential.UserName
                : "uid=" + credential.UserName + ",dc=" + credential.Domain.Replace(".", ",dc=");
            var result = Ber.Items(Exchange(Ber.Tlv(0x60, Ber.Int(SessionOptions.ProtocolVersion), Ber.Str(name),
                Ber.Str(credential?.Password ?? "", 0x80)), 0x61)[0].Value);
            int code = Ber.ToInt(result[0].Value);
            if (code != 0)
                throw new LdapException(code, "LDAP bind failed: " + code, System.Text.Encoding.UTF8.GetString(result[2].Value));
        }

        /// <summary>Sends a search and collects its entries; a result other than success throws.</summary>
        public DirectoryResponse SendRequest(DirectoryRequest request)
        {
            // Any request that is not a SearchRequest throws InvalidCastException here; the real
            // class also sends add, modify, delete, compare and extended requests.
            var search = (SearchRequest)request;
            var attributes = new List<byte[]>();
            foreach (string attribute in search.Attributes)
                attributes.Add(Ber.Str(attribute));
            // Only "(attr=*)" becomes a true present filter; the real class encodes any RFC 4515
            // filter, while here any other form is sent as a presence test on the text left after
            // stripping.
            var filter = search.Filter.Trim('(', ')').Replace("=*", "");
            var messages = Exchange(Ber.Tlv(0x63, Ber.Str(search.DistinguishedName), Ber.Int((int)search.Scope, 0x0A),
                Ber.Int(0, 0x0A), Ber.Int(0), Ber.Int((int)Timeout.TotalSeconds), Ber.Tlv(0x01, new byte[] { 0 }),
                Ber.Str(filter, 0x87), Ber.Tlv(0x30, attributes.ToArray())), 0x65);
            var response = new SearchResponse();
            foreach (var message in messages)
            {
                var parts = Ber.Items(message.Value);
                if (message.Tag == 0x65)
                    response.ResultCode = (ResultCode)Ber.ToInt(parts[0].Value);
                else if (message.Tag == 0x64)
                    response.Entries.Add(new SearchResultEntry(Ber.Items(parts[1].Value)));
            }
            if ((int)response.ResultCode != 0)
                throw new DirectoryOperationException(response);
            return response;
        }

        /// <summary>
        /// Sends one operation and reads the server's messages until the one with the tag that ends it. Any failure
        /// to reach or talk to the server (a refused TLS certificate too) is LDAP's "server down" (81).
        /// </summary>
        private List<(int Tag, byte[] Value)> Exchange(byte[] operation, int lastTag)
        {
            try
            {
                if (_stream == null)
                    Connect();
                var message = Ber.Tlv(0x30, Ber.Int(++_messageId), operation);
                _stream.Write(message, 0, message.Length);
                var operations = new List<(int Tag, byte[] Value)>();
                do
                    operations.Add(Ber.Items(Ber.Read(_stream).Value)[1]);
                while (operations[operations.Count - 1].Tag != lastTag);
                return operations;
            }
            catch (Exception e)
            {
                throw new LdapException(81, "The LDAP server is unavailable.", e.Message);
            }
        }

        private void Connect()
        {
            _client = new TcpClient();
            if (!_client.ConnectAsync(_identifier.Server, _identifier.Port).Wait(Timeout))
                throw new TimeoutException();
            _client.ReceiveTimeout = _client.SendTimeout = (int)Timeout.TotalMilliseconds;
            _stream = _client.GetStream();
            if (SessionOptions.SecureSocketLayer)
            {
                var ssl = new SslStream(_stream, false, (sender, certificate, chain, errors) =>
                    SessionOptions.VerifyServerCertificate?.Invoke(this, certificate) ?? errors == SslPolicyErrors.None);
                ssl.AuthenticateAsClient(_identifier.Server);
                _stream = ssl;
            }
        }

        public void Dispose()
        {
            _stream?.Dispose();
            _client?.Close();
        }
    }
}
