/*
 * Lets ConfigInjector build EncryptedStringSetting values: CanParse accepts only that exact type,
 * and Parse passes the raw config string, together with the key and IV given to the constructor,
 * to the EncryptedStringSetting constructor.
 */
using System;
using ConfigInjector.Infrastructure.ValueParsers;

namespace IxsaLia.NetCore.Encryption.Configuration
{
    public class EncryptedStringSettingParser : IValueParser
    {
        private readonly string _encryptionKey;
        private readonly string _initialisationVector;

        public EncryptedStringSettingParser(string encryptionKey, string initialisationVector)
        {
            _encryptionKey = encryptionKey;
            _initialisationVector = initialisationVector;
        }

        public bool CanParse(Type settingValueType)
        {
            return settingValueType == typeof(EncryptedStringSetting);
        }

        /// <summary>
        /// The string is passed through as-is; any decoding happens inside EncryptedStringSetting.
        /// </summary>
        public object Parse(Type settingValueType, string settingValueString)
        {
            return new EncryptedStringSetting(settingValueString, _encryptionKey, _initialisationVector);
        }

        public int SortOrder => int.MaxValue - 2;
    }
}
