/*
 * Encrypts and decrypts strings with AES, deriving both the key and the IV from a password through
 * PBKDF2. The password is the key followed by the pepper. Because the password, salt and iteration
 * count stay fixed for an instance, every call derives the same key and IV, so DecryptString can
 * reverse EncryptString. The ciphertext is carried as URL-safe Base64 without padding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.WebUtilities;

namespace IxsaLia.NetCore.Encryption.Helpers
{
    public class AesPBKDF2EncryptionHelper : IDisposable
    {
        private readonly string _key;
        private readonly string _pepper;
        /// <summary>
        /// This strict encoder writes no BOM and throws on invalid input, such as a lone surrogate
        /// when encoding or malformed bytes when decoding.
        /// </summary>
        private readonly UTF8Encoding _secureUtf8Encoding = new UTF8Encoding(false, true);
        private readonly byte[] _salt =
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00
        };

        /// <summary>
        /// Raising this slows each call, and data encrypted with one count cannot be decrypted with
        /// another.
        /// </summary>
        private const int Iterations = 50000;

        public AesPBKDF2EncryptionHelper(string key, string pepper, byte[] salt = null)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new Exception("Key cannot be null or empty");
            }

            // A supplied salt shorter than 32 bytes is rejected. Null falls back to the built-in
            // salt.
            if (salt != null && salt.Length < 32)
            {
                throw new Exception("Salt must be 32 bytes or greater");
            }

            _key = key;
            // A null pepper becomes empty, so the password is then just the key.
            _pepper = pepper ?? string.Empty;

            _salt = salt ?? _salt;
        }

        public string EncryptString(string clearText)
        {
            var buffer = _secureUtf8Encoding.GetBytes(clearText);
            using (var aes = Aes.Create())
            {
                using (var pbkdf2 = new Rfc2898DeriveBytes(_key + _pepper, _salt, Iterations))
                {
                    // Both values come from one derivation stream: the first 32 bytes become the
                    // AES-256 key and the next 16 the IV. Reading them in a different order would
                    // change both.
                    aes.Key = pbkdf2.GetBytes(32);
                    aes.IV = pbkdf2.GetBytes(16);
                    aes.Padding = PaddingMode.PKCS7;

                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(buffer, 0, buffer.Length);
                            cryptoStream.Flush();
                            // Close flushes the final PKCS7 block, so memoryStream is complete
                            // only after this point.
                            cryptoStream.Close();
                        }

                        var encryptedRawBytes = memoryStream.ToArray();
                        return WebEncoders.Base64UrlEncode(encryptedRawBytes);
                    }
                }
            }
        }

        public string DecryptString(string cipherText)
        {
            try
            {
                var buffer = WebEncoders.Base64UrlDecode(cipherText);

                using (var aes = Aes.Create())
                {
                    using (var pbkdf2 = new Rfc2898DeriveBytes(_key + _pepper, _salt, Iterations))
                    {
                        aes.Key = pbkdf2.GetBytes(32);
                        aes.IV = pbkdf2.GetBytes(16);
                        aes.Padding = PaddingMode.PKCS7;

                        using (var memoryStream = new MemoryStream())
                        {
                            // The ciphertext is written through a decryptor, and the plaintext
                            // collects in memoryStream. Padding is checked and removed when the
                            // stream is closed.
                            using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(buffer, 0, buffer.Length);
                                cryptoStream.Flush();
                                cryptoStream.Close();
                            }

                            cipherText = _secureUtf8Encoding.GetString(memoryStream.ToArray());
                        }
                    }
                }

                return cipherText;
            }
            catch (CryptographicException)
            {
                // A wrong key or pepper usually fails the padding check, and that failure is
                // turned into this generic exception. Malformed Base64url or invalid UTF-8 raises
                // other exceptions, which are not caught here.
                throw new Exception("Incorrect Keys");
            }
        }

        public void Dispose()
        {
        }
    }
}
