// Stands in for the device crypto library's wrapper (ZvitInterface.UniCrypt.UniCryptWrapper): key carriers set up by the caller, certificates read with X509Certificate2.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace ZvitInterface.UniCrypt
{
    public static class UniCryptWrapper
    {
        // PKCS#11's "slot id invalid": the carrier asked for is not attached.
        private const int CKR_SLOT_ID_INVALID = 0x3;
        // The certificate could not be read.
        private const int UCL_BAD_CERT = 1;

        /// <summary>
        /// The attached key carriers, in the order they are listed: the caller (the host or a
        /// test) fills this.
        /// </summary>
        public static readonly List<UADonglesTokenInfo> Tokens = new List<UADonglesTokenInfo>();

        /// <summary>
        /// The keys on each carrier of Tokens (a carrier missing here has none): the caller fills
        /// this.
        /// </summary>
        public static readonly Dictionary<UADongleId, UADonglesKeyInfo[]> Keys = new Dictionary<UADongleId, UADonglesKeyInfo[]>();

        /// <summary>
        /// Certificate authorities by their key identifier, with the number the program knows
        /// each by: the caller fills this. An authority missing here is -1.
        /// </summary>
        public static readonly Dictionary<string, int> Authorities = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public static int Dongles_EnumTokens(out UADonglesTokenInfo[] tokens)
        {
            tokens = Tokens.ToArray();
            return 0;
        }

        public static int Dongles_EnumTokenKeys(UADongleId id, out UADonglesKeyInfo[] keys)
        {
            keys = null;
            if (!Tokens.Any(t => UADongleId.FromInfo(t).Equals(id)))
            {
                return CKR_SLOT_ID_INVALID;
            }
            keys = Keys.TryGetValue(id, out UADonglesKeyInfo[] found) ? found : new UADonglesKeyInfo[0];
            return 0;
        }

        /// <summary>
        /// The flag the program passes (always true) changes nothing here.
        /// </summary>
        public static int Dongles_EnumTokenKeys(UADongleId id, bool flag, ref UADonglesKeyInfo[] keys)
        {
            return Dongles_EnumTokenKeys(id, out keys);
        }

        /// <summary>
        /// Nothing native is loaded, so there is nothing to release.
        /// </summary>
        public static void Terminate()
        {
        }

        /// <summary>
        /// Reads a DER or PEM X.509 certificate into info; 0 means read. The owner's codes come
        /// from the subject (serialNumber "TINUA-" = DRFO, organizationIdentifier "NTRUA-" =
        /// EDRPOU) or, in older certificates, from the subject directory attributes.
        /// </summary>
        public static int UCL_Cert_GetExtStructB(byte[] cert, ref UAExtCertInfo info)
        {
            X509Certificate2 c;
            try
            {
                c = new X509Certificate2(cert);
            }
            catch (Exception)
            {
                return UCL_BAD_CERT;
            }
            Dictionary<string, string> subject = Attributes(c.SubjectName.RawData);
            Dictionary<string, string> directory = Attributes(c.Extensions["2.5.29.9"]?.RawData);
            Dictionary<string, string> issuer = Attributes(c.IssuerName.RawData);

            info.subjectKeyIdentifier = (c.Extensions["2.5.29.14"] as X509SubjectKeyIdentifierExtension)?.SubjectKeyIdentifier;
            info.authorityKeyIdentifier = AuthorityKeyId(c.Extensions["2.5.29.35"]?.RawData);
            info.EDRPOU = Code(subject, "2.5.4.97", "NTRUA-") ?? Value(directory, "1.2.804.2.1.1.1.11.1.4.2.1");
            info.DRFO = Code(subject, "2.5.4.5", "TINUA-") ?? Value(directory, "1.2.804.2.1.1.1.11.1.4.1.1");
            info.Name = Value(subject, "2.5.4.3");
            info.OrganizationalUnitName = Value(subject, "2.5.4.11");
            info.issuer = Value(issuer, "2.5.4.3");
            info.Email = c.GetNameInfo(X509NameType.EmailName, false);
            info.serialNumber = c.SerialNumber;
            info.GetDateBeg = c.NotBefore;
            info.GetDateEnd = c.NotAfter;

            info.KeyUsage = 0;
            X509KeyUsageFlags usage = (c.Extensions["2.5.29.15"] as X509KeyUsageExtension)?.KeyUsages ?? X509KeyUsageFlags.None;
            if ((usage & (X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation)) != 0)
            {
                info.KeyUsage |= KeyUsage.SignKeyUsage;
            }
            if ((usage & (X509KeyUsageFlags.KeyAgreement | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DataEncipherment)) != 0)
            {
                info.KeyUsage |= KeyUsage.EncKeyUsage;
            }

            // The signer's role (0 director, 1 accountant, 2 seal, 3 employee): a certificate
            // without a personal code is the organisation's seal; otherwise the title tells.
            string title = (Value(subject, "2.5.4.12") ?? string.Empty).ToLowerInvariant();
            if (string.IsNullOrEmpty(info.DRFO))
            {
                info.Type = KeyType.Sign;
            }
            else if (title.Contains("бухгалтер"))
            {
                info.Type = 1;
            }
            else if (title.Contains("директор") || title.Contains("керівник"))
            {
                info.Type = 0;
            }
            else
            {
                info.Type = 3;
            }
            return 0;
        }

        public static int GetCertACSK(string authorityKeyIdentifier)
        {
            return authorityKeyIdentifier != null && Authorities.TryGetValue(authorityKeyIdentifier, out int acsk) ? acsk : -1;
        }

        /// <summary>
        /// Certificates made under the 2018 trust-services rules name the owner's code in the
        /// subject (TINUA-/NTRUA-); older ones do not.
        /// </summary>
        public static bool IsOldKep(byte[] cert)
        {
            Dictionary<string, string> subject = Attributes(new X509Certificate2(cert).SubjectName.RawData);
            return Code(subject, "2.5.4.5", "TINUA-") == null && Code(subject, "2.5.4.97", "NTRUA-") == null;
        }

        private static string Value(Dictionary<string, string> attributes, string oid)
        {
            return attributes.TryGetValue(oid, out string value) ? value : null;
        }

        private static string Code(Dictionary<string, string> attributes, string oid, string prefix)
        {
            string value = Value(attributes, oid);
            return value != null && value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? value.Substring(prefix.Length) : null;
        }

        /// <summary>
        /// Every (OID, value) pair found in a DER structure: the attributes of a name, or of the
        /// subject directory attributes extension (where the value sits in a SET).
        /// </summary>
        private static Dictionary<string, string> Attributes(byte[] der)
        {
            Dictionary<string, string> into = new Dictionary<string, string>();
            if (der != null)
            {
                ReadAttributes(der, 0, der.Length, into);
            }
            return into;
        }

        private static void ReadAttributes(byte[] d, int pos, int end, Dictionary<string, string> into)
        {
            while (pos < end)
            {
                int next = Der(d, pos, out byte tag, out int start, out int len);
                if (tag == 0x06 && next < end)
                {
                    Der(d, next, out byte vtag, out int vstart, out int vlen);
                    if (vtag == 0x31)
                    {
                        Der(d, vstart, out vtag, out vstart, out vlen);
                    }
                    into[Oid(d, start, len)] = vtag == 0x1E
                        ? Encoding.BigEndianUnicode.GetString(d, vstart, vlen)
                        : Encoding.UTF8.GetString(d, vstart, vlen);
                    return;
                }
                if ((tag & 0x20) != 0)
                {
                    ReadAttributes(d, start, start + len, into);
                }
                pos = next;
            }
        }

        /// <summary>
        /// keyIdentifier [0] of the AuthorityKeyIdentifier extension, in hex.
        /// </summary>
        private static string AuthorityKeyId(byte[] der)
        {
            if (der == null)
            {
                return null;
            }
            Der(der, 0, out byte tag, out int start, out int len);
            Der(der, start, out tag, out start, out len);
            return tag == 0x80 ? BitConverter.ToString(der, start, len).Replace("-", string.Empty) : null;
        }

        /// <summary>
        /// Reads the DER element at pos (tag, content start and length) and returns the position
        /// after it.
        /// </summary>
        private static int Der(byte[] d, int pos, out byte tag, out int start, out int len)
        {
            tag = d[pos++];
            len = d[pos++];
            if (len > 0x7F)
            {
                int n = len & 0x7F;
                len = 0;
                while (n-- > 0)
                {
                    len = (len << 8) | d[pos++];
                }
            }
            start = pos;
            return pos + len;
        }

        private static string Oid(byte[] d, int start, int len)
        {
            StringBuilder sb = new StringBuilder();
            long v = 0;
            for (int i = start; i < start + len; i++)
            {
                v = (v << 7) | (uint)(d[i] & 0x7F);
                if ((d[i] & 0x80) == 0)
                {
                    if (sb.Length == 0)
                    {
                        long first = Math.Min(v / 40, 2);
                        sb.Append(first).Append('.').Append(v - first * 40);
                    }
                    else
                    {
                        sb.Append('.').Append(v);
                    }
                    v = 0;
                }
            }
            return sb.ToString();
        }
    }
}
