/*
 * Holds an encrypted string with its key and initialisation vector, and decrypts it through
 * AesEncryptionHelper.Decrypt only when Value or ToString is first read.
 */
using IxsaLia.NetCore.Encryption.Helpers;

namespace IxsaLia.NetCore.Encryption.Configuration
{
    public class EncryptedStringSetting
    {
        private readonly string _encryptedValue;
        private readonly string _encryptionKey;
        private readonly string _initialisationVector;

        private string _value;

        public EncryptedStringSetting(string encryptedValue, string encryptionKey, string initialisationVector)
        {
            _encryptedValue = encryptedValue;
            _encryptionKey = encryptionKey;
            _initialisationVector = initialisationVector;
        }

        /// <summary>
        /// The first result is cached in _value. A null result is not cached, so the next read runs
        /// decryption again.
        /// </summary>
        public string Value => _value ?? (_value = DecryptValue(_encryptedValue));

        private string DecryptValue(string encryptedValue)
        {
            return AesEncryptionHelper.Decrypt(encryptedValue, _encryptionKey, _initialisationVector);
        }

        public override string ToString()
        {
            // Returns the decrypted text, not the stored encrypted value.
            return Value;
        }
    }
}
