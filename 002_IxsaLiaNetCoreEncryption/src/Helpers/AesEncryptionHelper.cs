/*
 * Encrypts and decrypts strings with AES, using a caller-supplied key and IV given as text, and
 * carries the ciphertext as standard Base64. With the same key and IV, Decrypt reverses Encrypt,
 * and encrypting the same value always produces the same output.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace IxsaLia.NetCore.Encryption.Helpers
{
    public static class AesEncryptionHelper
    {
        public static string Decrypt(string encryptedString, string encryptionKey, string initialisationVector)
        {
            // An empty string is rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(encryptedString))
            {
                throw new ArgumentNullException(nameof(encryptedString));
            }

            if (string.IsNullOrEmpty(encryptionKey))
            {
                throw new ArgumentNullException(nameof(encryptionKey));
            }

            if (string.IsNullOrEmpty(initialisationVector))
            {
                throw new ArgumentNullException(nameof(initialisationVector));
            }

            string result;
            using (var aesAlgorithm = Aes.Create())
            {
                if (aesAlgorithm == null)
                {
                    throw new InvalidOperationException("AES Algorithm unable to be initialised!");
                }

                // The key and IV are the raw UTF-8 bytes of the strings, so the key must encode to
                // 16, 24 or 32 bytes and the IV to 16 bytes, or these setters throw. For example,
                // 32 ASCII characters select AES-256.
                aesAlgorithm.Key = System.Text.Encoding.UTF8.GetBytes(encryptionKey);
                aesAlgorithm.IV = System.Text.Encoding.UTF8.GetBytes(initialisationVector);

                var decryptor = aesAlgorithm.CreateDecryptor(aesAlgorithm.Key, aesAlgorithm.IV);
                // Throws FormatException if the input is not valid Base64.
                var encryptedBytes = Convert.FromBase64String(encryptedString);

                using (var memoryStream = new MemoryStream(encryptedBytes))
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (var streamReader = new StreamReader(cryptoStream))
                        {
                            // StreamReader decodes the plaintext as UTF-8, matching the
                            // StreamWriter default used in Encrypt.
                            result = streamReader.ReadToEnd();
                        }
                    }
                }
            }

            return result;
        }

        public static string Encrypt(string value, string encryptionKey, string initialisationVector)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException(nameof(value));
            }

            if (string.IsNullOrEmpty(encryptionKey))
            {
                throw new ArgumentNullException(nameof(encryptionKey));
            }

            if (string.IsNullOrEmpty(initialisationVector))
            {
                throw new ArgumentNullException(nameof(initialisationVector));
            }

            string result;
            using (var aesAlgorithm = Aes.Create())
            {
                if (aesAlgorithm == null)
                {
                    throw new InvalidOperationException("AES Algorithm unable to be initialised!");
                }

                aesAlgorithm.Key = System.Text.Encoding.UTF8.GetBytes(encryptionKey);
                aesAlgorithm.IV = System.Text.Encoding.UTF8.GetBytes(initialisationVector);

                var encryptor = aesAlgorithm.CreateEncryptor(aesAlgorithm.Key, aesAlgorithm.IV);

                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        byte[] encryptedBytes;

                        // Disposing the writer also disposes the CryptoStream, which writes the
                        // final padded block into memoryStream. ToArray must come after this
                        // block, or that last block would be missing.
                        using (var streamWriter = new StreamWriter(cryptoStream))
                        {
                            streamWriter.Write(value);
                        }

                        // MemoryStream.ToArray still works after the stream has been closed.
                        encryptedBytes = memoryStream.ToArray();
                        result = Convert.ToBase64String(encryptedBytes);
                    }
                }
            }

            return result;
        }
    }
}
