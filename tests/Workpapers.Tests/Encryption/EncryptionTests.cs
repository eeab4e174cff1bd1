/*
 * Round-trip and argument tests for the encryption helpers. AesEncryptionHelper is exercised with
 * the shared Key and Iv constants. The password-based AesPBKDF2EncryptionHelper is tested with its
 * salt and key checks. A hex helper is shown to drop spaces and cap input length.
 * EncryptedStringSettingParser is shown to decrypt configuration values made by
 * AesEncryptionHelper with the same Key and Iv.
 */
using System;
using System.Linq;
using ConfigInjector.Infrastructure.ValueParsers;
using IxsaLia.NetCore.Encryption.Configuration;
using IxsaLia.NetCore.Encryption.Helpers;
using Xunit;

namespace Workpapers.Tests.Encryption
{
    public class EncryptionTests
    {
        private const string Key = "0123456789abcdef0123456789abcdef";
        private const string Iv = "fedcba9876543210";

        [Fact]
        public void AesEncryptionHelper_RoundTrips()
        {
            // The euro sign checks that non-ASCII text comes back unchanged after encryption and
            // decryption.
            var encrypted = AesEncryptionHelper.Encrypt("refresh-token €", Key, Iv);

            Assert.NotEqual("refresh-token €", encrypted);
            Assert.Equal("refresh-token €", AesEncryptionHelper.Decrypt(encrypted, Key, Iv));
        }

        /// <summary>
        /// An empty value is refused with ArgumentNullException just as a null one is; each case
        /// checks that ParamName names the argument at fault.
        /// </summary>
        [Theory]
        [InlineData("", Key, Iv, "value")]
        [InlineData("x", "", Iv, "encryptionKey")]
        [InlineData("x", Key, null, "initialisationVector")]
        public void AesEncryptionHelper_EncryptRejectsMissingArguments(string value, string key, string iv, string parameter)
        {
            var ex = Assert.Throws<ArgumentNullException>(() => AesEncryptionHelper.Encrypt(value, key, iv));
            Assert.Equal(parameter, ex.ParamName);
        }

        [Fact]
        public void AesPBKDF2EncryptionHelper_RoundTripsAndRefusesWrongKey()
        {
            string encrypted;
            using (var helper = new AesPBKDF2EncryptionHelper("key", "pepper"))
            {
                encrypted = helper.EncryptString("secret text");
                Assert.Equal("secret text", helper.DecryptString(encrypted));
            }

            // A helper built from a different key but the same pepper cannot decrypt the text, and
            // throws a plain Exception whose message is "Incorrect Keys".
            using (var wrong = new AesPBKDF2EncryptionHelper("other key", "pepper"))
            {
                var ex = Assert.Throws<Exception>(() => wrong.DecryptString(encrypted));
                Assert.Equal("Incorrect Keys", ex.Message);
            }
        }

        [Fact]
        public void AesPBKDF2EncryptionHelper_UsesTheGivenSalt()
        {
            // A 32-byte salt, the shortest length the constructor accepts according to the theory
            // below; the test expects the output to differ from that of a helper built without a
            // salt.
            var salt = new byte[32];
            salt[0] = 1;
            var withSalt = new AesPBKDF2EncryptionHelper("key", null, salt);
            var encrypted = withSalt.EncryptString("secret text");

            Assert.Equal("secret text", withSalt.DecryptString(encrypted));
            Assert.NotEqual(encrypted, new AesPBKDF2EncryptionHelper("key", null).EncryptString("secret text"));
        }

        /// <summary>
        /// A null key is refused even with a 32-byte salt, and a 31-byte salt is refused one byte
        /// short of the minimum.
        /// </summary>
        [Theory]
        [InlineData(null, 32, "Key cannot be null or empty")]
        [InlineData("key", 31, "Salt must be 32 bytes or greater")]
        public void AesPBKDF2EncryptionHelper_RejectsBadKeyOrSalt(string key, int saltLength, string message)
        {
            var ex = Assert.Throws<Exception>(() => new AesPBKDF2EncryptionHelper(key, "pepper", new byte[saltLength]));
            Assert.Equal(message, ex.Message);
        }

        [Fact]
        public void ObfuscationHelper_HexEncodesWithoutSpaces()
        {
            // Each kept character becomes two hex digits: 'A' gives 41, 'b' gives 62 and 'c' gives
            // 63, and the space is dropped.
            Assert.Equal("416263", ObfuscationHelper.Obfuscate("Ab c"));
        }

        [Fact]
        public void ObfuscationHelper_KeepsTheFirst80Characters()
        {
            // 81 characters go in and 160 hex digits come out, because only the first 80
            // characters are kept.
            Assert.Equal(string.Concat(Enumerable.Repeat("61", 80)), ObfuscationHelper.Obfuscate(new string('a', 80) + "b"));
        }

        [Fact]
        public void EncryptedStringSettingParser_DecryptsTheSetting()
        {
            // Called through the IValueParser interface, as ConfigInjector would call it. The
            // parser claims only EncryptedStringSetting and returns a setting whose Value and
            // ToString both give the decrypted text.
            IValueParser parser = new EncryptedStringSettingParser(Key, Iv);
            var encrypted = AesEncryptionHelper.Encrypt("connection string", Key, Iv);

            Assert.True(parser.CanParse(typeof(EncryptedStringSetting)));
            Assert.False(parser.CanParse(typeof(string)));
            var setting = (EncryptedStringSetting)parser.Parse(typeof(EncryptedStringSetting), encrypted);
            Assert.Equal("connection string", setting.Value);
            Assert.Equal("connection string", setting.ToString());
        }
    }
}
