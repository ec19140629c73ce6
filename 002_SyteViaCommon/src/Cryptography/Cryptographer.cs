/*
 * Encrypts and decrypts with a key that CreateRijndael derives the same way on every call, so
 * anything Encrypt writes, Decrypt can read in any process. Encrypt lays out the IV, the cipher
 * text and a 32-byte HMAC-SHA256 tag, and Decrypt checks the tag before it decrypts. For example,
 * 5 input bytes pad to one 16-byte block, giving 16 + 16 + 32 = 64 bytes, or 88 Base64 characters.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SyteVia.Common.Cryptography
{
    /// <summary>
    /// Rijndael (AES) encryption with a default passphrase. The output is Base64 of the random IV,
    /// the cipher text and an HMAC over both, so a value that this class did not write fails to
    /// decrypt with a CryptographicException.
    /// </summary>
    public static class Cryptographer
    {
        #region Fields

        private const string DEFAULT_PASSPHRASE = "SyteVia.Common.Cryptography.Cryptographer";
        private static readonly byte[] DEFAULT_SALT = Encoding.UTF8.GetBytes("SyteVia.Common.Salt");

        #endregion

        #region Methods

        public static string EncryptDefault(string value)
        {
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(value)));
        }

        public static string DecryptDefault(string value)
        {
            return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(value)));
        }

        public static byte[] Encrypt(byte[] data)
        {
            using (Rijndael rijndael = CreateRijndael())
            using (ICryptoTransform transform = rijndael.CreateEncryptor())
            using (HMACSHA256 hmac = new HMACSHA256(rijndael.Key))
            {
                // The encryptor uses the fresh IV that CreateRijndael generated, and that same IV
                // is stored in front of the cipher text so Decrypt can recover it.
                byte[] cipher = transform.TransformFinalBlock(data, 0, data.Length);
                byte[] body = new byte[rijndael.IV.Length + cipher.Length];
                rijndael.IV.CopyTo(body, 0);
                cipher.CopyTo(body, rijndael.IV.Length);

                byte[] result = new byte[body.Length + 32];
                body.CopyTo(result, 0);
                hmac.ComputeHash(body).CopyTo(result, body.Length);
                return result;
            }
        }

        public static byte[] Decrypt(byte[] data)
        {
            using (Rijndael rijndael = CreateRijndael())
            using (HMACSHA256 hmac = new HMACSHA256(rijndael.Key))
            {
                int bodyLength = data.Length - 32;
                // The body must hold at least the 16-byte IV and one 16-byte block. A shorter
                // input, or a tag that does not match, throws before any decryption; in the
                // 64-byte example, bodyLength is 32 and passes.
                if (bodyLength < 32 || Convert.ToBase64String(hmac.ComputeHash(data, 0, bodyLength)) != Convert.ToBase64String(data, bodyLength, 32))
                {
                    throw new CryptographicException("The value was not encrypted by Cryptographer.");
                }

                // The random IV from CreateRijndael is replaced by the one stored at the front of
                // the data.
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                rijndael.IV = iv;

                using (ICryptoTransform transform = rijndael.CreateDecryptor())
                {
                    return transform.TransformFinalBlock(data, 16, bodyLength - 16);
                }
            }
        }

        private static Rijndael CreateRijndael()
        {
            Rijndael rijndael = Rijndael.Create();
            // A 128-bit block makes the IV 16 bytes, which Decrypt relies on when it splits the
            // data.
            rijndael.BlockSize = 128;
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(DEFAULT_PASSPHRASE, DEFAULT_SALT, 1000))
            {
                rijndael.Key = derive.GetBytes(32);
            }
            rijndael.GenerateIV();
            return rijndael;
        }

        #endregion
    }
}
