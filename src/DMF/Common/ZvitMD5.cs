/*
 * Returns the 16-byte MD5 digest of a whole buffer, creating and disposing a fresh hasher on every
 * call.
 */
using System.Security.Cryptography;

namespace DMF.Common
{
    /// <summary>MD5 digest of a byte buffer.</summary>
    public static class ZvitMD5
    {
        public static byte[] ComputeHash(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(data);
            }
        }
    }
}
