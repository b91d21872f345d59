/*
 * Provides password-based symmetric encryption of strings and byte arrays. Both directions derive
 * a 32-byte key and a 16-byte IV from the password with Rfc2898DeriveBytes and the same constant
 * salt, then run Rijndael through a CryptoStream into a memory buffer. Because the derivation is
 * identical on both sides, the same password recovers the original data, and the cipher output is
 * raw bytes with no text encoding.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace BAT.Crypto
{
    public class CryptoManager
    {
        public static byte[] EncryptString(string text, string password)
        {
            byte[] clearBytes = Encoding.UTF8.GetBytes(text);
            return EncryptBytes(clearBytes, password);
        }

        public static byte[] EncryptBytes(byte[] clearBytes, string password)
        {

            // The key and IV come from one generator: GetBytes(32) and then GetBytes(16) continue
            // the same derived stream. DecryptString must therefore request the same sizes in the
            // same order, with a salt that matches byte for byte.
            var keyGenerator = new Rfc2898DeriveBytes(password, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });

            return Encrypt(clearBytes, keyGenerator.GetBytes(32), keyGenerator.GetBytes(16));


        }


        public static string DecryptString(byte[] cipherTextBytes, string password)
        {

            var keyGenerator = new Rfc2898DeriveBytes(password, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            var clearBytes = Decrypt(cipherTextBytes, keyGenerator.GetBytes(32), keyGenerator.GetBytes(16));

            return System.Text.Encoding.UTF8.GetString(clearBytes);
        }


        /// <summary>
        /// Rijndael.Create defaults to a 128-bit block, CBC mode and PKCS7 padding, so the output
        /// is the input rounded up to the next 16 bytes. For example, 20 bytes become 32, and 16
        /// bytes also become 32.
        /// </summary>
        private static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            byte[] encryptedBytes;

            using (MemoryStream ms = new MemoryStream())
            {
                using (var alg = Rijndael.Create())
                {
                    alg.Key = Key;
                    alg.IV = IV;

                    using (var cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearData, 0, clearData.Length);
                    }

                    // Read only after the CryptoStream has been disposed, because disposal flushes
                    // the final padded block; reading the buffer inside that using block would
                    // miss it.
                    encryptedBytes = ms.ToArray();
                }
            }


            return encryptedBytes;

        }

        /// <summary>
        /// Mirrors Encrypt with a decryptor. A wrong password or damaged input can raise a
        /// CryptographicException when the padding check runs as the stream is disposed.
        /// </summary>
        private static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            byte[] decryptedBytes;

            using (MemoryStream ms = new MemoryStream())
            {
                using (var alg = Rijndael.Create())
                {

                    alg.Key = Key;
                    alg.IV = IV;

                    using (var cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherData, 0, cipherData.Length);
                    }

                    decryptedBytes = ms.ToArray();
                }
            }


            return decryptedBytes;

        }
    }
}
