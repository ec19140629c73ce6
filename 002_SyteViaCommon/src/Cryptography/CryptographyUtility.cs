/*
 * Turns a string into a lowercase hexadecimal digest using MD5, SHA-1, SHA-256 or SHA-512, and
 * checks a string against a stored digest. GetHash chooses one private helper by the HashTypes
 * value. Each helper encodes the text as UTF-16 bytes, hashes them and appends two hex digits per
 * byte. CheckHash recomputes the digest and compares the strings, so a stored digest only matches
 * if it came from the same algorithm and encoding.
 */
namespace SyteVia.Common.Cryptography
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    public static class CryptographyUtility
    {
        #region Public Methods

        /// <summary>
        /// Any HashTypes value without a case returns the literal text "Invalid Hash Type" instead
        /// of throwing, so callers always get a string back.
        /// </summary>
        public static string GetHash(string text, HashTypes hashType)
        {
            string hashString = string.Empty;

            switch (hashType)
            {
                case HashTypes.MD5:
                    hashString = GetMd5HashData(text);
                    break;
                case HashTypes.SHA1:
                    hashString = GetSha1HashData(text);
                    break;
                case HashTypes.SHA256:
                    hashString = GetSha256HashData(text);
                    break;
                case HashTypes.SHA512:
                    hashString = GetSha512HashData(text);
                    break;
                default:
                    hashString = "Invalid Hash Type";
                    break;
            }

            return hashString;
        }

        public static bool CheckHash(string original, string hashString, HashTypes hashType)
        {
            string originalHashString = GetHash(original, hashType);

            // The string comparison is ordinal and case-sensitive, and digests are produced in
            // lowercase, so a stored digest written in uppercase never matches.
            return (hashString == originalHashString);
        }

        #endregion

        #region Private Methods

        private static string GetMd5HashData(string data)
        {
            //Create a byte array from source data.
            UnicodeEncoding encoding = new UnicodeEncoding();
            // UnicodeEncoding defaults to little-endian UTF-16 and GetBytes adds no byte-order
            // mark, so "ab" becomes four bytes and the digest differs from one taken over UTF-8.
            byte[] tmpSource = encoding.GetBytes(data);

            //Compute hash based on source data.
            string hashString = "";

            byte[] tmpHash;
            // The using block disposes the provider once the hash has been computed.
            using (var md5 = new MD5CryptoServiceProvider())
                tmpHash = md5.ComputeHash(tmpSource);

            foreach (byte t in tmpHash)
            {
                // Each byte becomes two lowercase hex digits, so 0x0A gives "0a" and the 16-byte
                // MD5 hash yields 32 characters.
                hashString += $"{t:x2}";
            }

            return hashString;
        }

        private static string GetSha1HashData(string data)
        {
            //Create a byte array from source data.
            UnicodeEncoding encoding = new UnicodeEncoding();
            byte[] tmpSource = encoding.GetBytes(data);

            //Compute hash based on source data.
            var sha1 = new SHA1Managed();
            string hashString = "";

            // SHA-1 produces 20 bytes, which gives a 40-character string.
            byte[] tmpHash = sha1.ComputeHash(tmpSource);

            foreach (byte t in tmpHash)
            {
                hashString += $"{t:x2}";
            }

            return hashString;
        }

        private static string GetSha256HashData(string data)
        {
            //Create a byte array from source data.
            UnicodeEncoding encoding = new UnicodeEncoding();
            byte[] tmpSource = encoding.GetBytes(data);

            //Compute hash based on source data.
            var sha256 = new SHA256Managed();
            string hashString = "";

            // SHA-256 produces 32 bytes, which gives 64 characters.
            byte[] tmpHash = sha256.ComputeHash(tmpSource);

            foreach (byte t in tmpHash)
            {
                hashString += $"{t:x2}";
            }

            return hashString;
        }

        private static string GetSha512HashData(string data)
        {
            //Create a byte array from source data.
            UnicodeEncoding encoding = new UnicodeEncoding();
            byte[] tmpSource = encoding.GetBytes(data);

            //Compute hash based on source data.
            var sha512 = new SHA512Managed();
            string hashString = "";

            // SHA-512 produces 64 bytes, which gives 128 hex characters.
            byte[] tmpHash = sha512.ComputeHash(tmpSource);

            foreach (byte t in tmpHash)
            {
                hashString += $"{t:x2}";
            }

            return hashString;
        }

        #endregion
    }
}
