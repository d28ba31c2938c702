/*
 * Encrypts and decrypts strings with one shared Rijndael instance set to CBC, PKCS7 padding and
 * 128-bit blocks. The caller passes the IV on each call. The first call of either method builds
 * the instance through open, and close drops it so the next call builds it again. Ciphertext goes
 * in and out as Base64, and plaintext as UTF-8.
 */
namespace Quaretra.Network.Cipher
{
    using System;
    using System.Text;
    using System.IO;
    using System.Security.Cryptography;

    public static class Cipher
    {
        /// <summary>
        /// Null until open runs. Both methods set the IV on this one instance before each use.
        /// </summary>
        private static Rijndael cryptoAlg = null;

        public static void open() {
            cryptoAlg = Rijndael.Create();

            cryptoAlg.Mode = CipherMode.CBC;
            cryptoAlg.Padding = PaddingMode.PKCS7;
            cryptoAlg.BlockSize = 128;
            cryptoAlg.KeySize = 256;
            // The key is the UTF-8 bytes of a string fetched from the native bridge.
            cryptoAlg.Key = System.Text.Encoding.UTF8.GetBytes(Sysb.SystemBridge.CopyStringManaged(7145493, 64));
        }

        public static void close() {
            cryptoAlg = null;
        }

        public static string encrypt(byte[] iv, string data) {
            if (cryptoAlg == null) {
                open();
            }
            // Set before CreateEncryptor, which takes the instance's current key and IV.
            cryptoAlg.IV = iv;

            byte[] secureData;
            using (MemoryStream ms = new MemoryStream()) {
                using (CryptoStream cs = new CryptoStream(ms, cryptoAlg.CreateEncryptor(), CryptoStreamMode.Write)) {
                    byte[] contents = System.Text.Encoding.UTF8.GetBytes(data);
                    cs.Write(contents, 0, contents.Length);
                }
                // Read only after the CryptoStream is disposed, because disposing it writes the
                // last padded block.
                secureData = ms.ToArray();
            }

            return Convert.ToBase64String(secureData);
        }

        public static string decrypt(byte[] iv, string data) {
            if (cryptoAlg == null) {
                open();
            }
            cryptoAlg.IV = iv;

            // Outside the try, so input that is not valid Base64 throws to the caller instead of
            // returning null.
            byte[] secureData = System.Convert.FromBase64String(data);
            byte[] originalData = null;
            try {
                using (MemoryStream ms = new MemoryStream()) {
                    using (CryptoStream cs = new CryptoStream(ms, cryptoAlg.CreateDecryptor(), CryptoStreamMode.Write)) {
                        cs.Write(secureData, 0, secureData.Length);
                    }
                    originalData = ms.ToArray();
                }
            } catch (Exception e) {
                UnityEngine.Debug.LogWarning(e);
            }

            if (originalData != null) {
                return System.Text.Encoding.UTF8.GetString(originalData);
            } else {
                return null;
            }
        }
    }
}
