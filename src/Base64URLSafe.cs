using System;

namespace ZvitClientInterface
{
    /// <summary>
    /// Base64URLSafe encoding implementation.
    /// RFC 4648 "base64url" encoding with URL and filename-safe alphabet.
    /// </summary>
    public class Base64URLSafe
    {
        #region Settings

        private static char PADDING = '=';
        private static string STANDARD_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
        private static string URLSAFE_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";

        /// <summary>
        /// All members are static; instances are never needed.
        /// </summary>
        private Base64URLSafe() { }

        #region Init

        private static char[] STANDARD_ENCODE_MAP = STANDARD_CHARS.ToCharArray();
        private static char[] URLSAFE_ENCODE_MAP = URLSAFE_CHARS.ToCharArray();
        /// <summary>
        /// The maps cover only codes 0..127. Any char outside the alphabet maps to -1, including
        /// '=' and the other variant's two symbols.
        /// </summary>
        private static int[] STANDARD_DECODE_MAP = new int[128];
        private static int[] URLSAFE_DECODE_MAP = new int[128];

        static Base64URLSafe()
        {
            for (int i = 0; i < STANDARD_DECODE_MAP.Length; i++)
            {
                STANDARD_DECODE_MAP[i] = STANDARD_CHARS.IndexOf((char)i);
                URLSAFE_DECODE_MAP[i] = URLSAFE_CHARS.IndexOf((char)i);
            }
        }

        #endregion

        #endregion

        #region Public
        /// <summary>
        /// Encodes the specified data with Standard encoding
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The encoded data</returns>
        public static string encode(byte[] data)
        {
            return encode(data, STANDARD_ENCODE_MAP, true);
        }

        /// <summary>
        /// Encodes the specified data with Standard encoding
        /// </summary>
        /// <param name="data"></param>
        /// <param name="addPadding"></param>
        /// <returns>The encoded data</returns>
        public static string encode(byte[] data, bool addPadding)
        {
            return encode(data, STANDARD_ENCODE_MAP, addPadding);
        }

        /// <summary>
        /// Decodes the specified data with Standard encoding
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The decoded data</returns>
        public static byte[] decode(string data)
        {
            return decode(data, STANDARD_DECODE_MAP);
        }

        /// <summary>
        /// Encodes the specified data with URL-safe encoding
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The encoded data</returns>
        public static string encodeURLSafe(byte[] data)
        {
            // Unlike standard encode, the URL-safe form leaves out '=' padding unless asked for
            // it.
            return encode(data, URLSAFE_ENCODE_MAP, false);
        }

        /// <summary>
        /// Encodes the specified data with URL-safe encoding
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The encoded data</returns>
        public static string encodeURLSafe(byte[] data, bool addPadding)
        {
            return encode(data, URLSAFE_ENCODE_MAP, addPadding);
        }

        /// <summary>
        /// Decodes the specified data with URL-safe encoding
        /// </summary>
        /// <param name="data">The data</param>
        /// <returns>The decoded data</returns>
        public static byte[] decodeURLSafe(string data)
        {
            return decode(data, URLSAFE_DECODE_MAP);
        }

        #endregion

        #region Implementation

        private static string encode(byte[] srcData, char[] encodeMap, bool pad)
        {
            int len = srcData.Length;
            // Length without padding is ceil(len * 4 / 3). For example, 1 byte gives 2 chars, 2
            // bytes give 3, 3 bytes give 4 and 4 bytes give 6.
            int n = (len * 4 + 2) / 3;
            // Adds padding to reach a multiple of 4: n = 2 gives 2 '=', n = 3 gives 1, and n = 4
            // gives 0.
            int m = pad ? ((4 - n) & 3) : 0;
            char[] encodedData = new char[n + m];

            int si = 0;
            int di = 0;
            while (si < len)
            {
                int b0 = srcData[si++] & 0xff;
                // Missing tail bytes count as 0 so the last group's bits can still be split. The
                // di < n checks below drop the chars that would come only from those zeros.
                int b1 = (si < len) ? (srcData[si++] & 0xff) : 0;
                int b2 = (si < len) ? (srcData[si++] & 0xff) : 0;

                encodedData[di++] = encodeMap[b0 >> 2];
                encodedData[di++] = encodeMap[((b0 & 0x3) << 4) | (b1 >> 4)];

                if (di < n)
                {
                    encodedData[di++] = encodeMap[((b1 & 0xf) << 2) | (b2 >> 6)];
                }
                if (di < n)
                {
                    encodedData[di++] = encodeMap[(b2 & 0x3f)];
                }
            }

            for (int i = 0; i < m; i++)
            {
                encodedData[di++] = PADDING;
            }

            return new string(encodedData);
        }

        private static int decode(char ch, int[] decodeMap)
        {
            if (ch < 0 || ch >= decodeMap.Length)
            {
                return -1;
            }
            else
            {
                return decodeMap[ch];
            }
        }

        private static byte[] decode(string srcData, int[] decodeMap)
        {
            // Null input returns null. An empty or all-padding string returns an empty array.
            if (srcData == null)
            {
                return null;
            }

            // Line breaks and spaces are removed before the padding is trimmed, so a trailing
            // newline after '=' doesn't hide the padding.
            srcData = replace(srcData, "\n", "");
            srcData = replace(srcData, "\r", "");
            srcData = replace(srcData, " ", "");

            int length = srcData.Length;
            // Only trailing '=' is dropped. An '=' anywhere else maps to -1 and makes the whole
            // decode return null.
            while (length > 0 && srcData[length - 1] == PADDING)
            {
                length--;
            }

            // Byte count from unpadded length: 2 chars give 1 byte, 3 chars give 2, 4 give 3 and 6
            // give 4.
            int n = (length * 3) / 4;
            byte[] decodedData = new byte[n];

            int si = 0;
            int di = 0;
            while (si < length && di < n)
            {
                int i0 = decode(srcData[si++], decodeMap);
                int i1 = (si < length) ? decode(srcData[si++], decodeMap) : 0;
                int i2 = (si < length) ? decode(srcData[si++], decodeMap) : 0;
                int i3 = (si < length) ? decode(srcData[si++], decodeMap) : 0;

                // Any char outside the chosen alphabet gives null, not a partial result. decode
                // rejects '-' and '_', and decodeURLSafe rejects '+' and '/'.
                if ((i0 < 0) || (i1 < 0) || (i2 < 0) || (i3 < 0))
                {
                    return null; // Error
                }

                decodedData[di++] = (byte)((i0 << 2) | (i1 >> 4));
                if (di < n)
                {
                    decodedData[di++] = (byte)(((i1 & 0xf) << 4) | (i2 >> 2));
                }
                if (di < n)
                {
                    decodedData[di++] = (byte)(((i2 & 0x3) << 6) | i3);
                }
            }

            return decodedData;
        }

        /// <summary>
        /// замінює у строці str всі входження строки target на строку replacement
        /// Метод замінює всі входження, а не лише перше
        /// </summary>
        /// <param name="str"></param>
        /// <param name="target"></param>
        /// <param name="replacement"></param>
        /// <returns></returns>
        public static string replace(string str, string target, string replacement)
        {
            while (true)
            {
                int ind = str.IndexOf(target);
                // або повністю заміщена
                if (ind == -1)
                {
                    return str;
                }
                str = str.Substring(0, ind) + replacement + str.Substring(ind + target.Length);
            }
        }

        #endregion
    }
}
