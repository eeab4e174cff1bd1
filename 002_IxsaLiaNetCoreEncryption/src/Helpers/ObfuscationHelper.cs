/*
 * Turns text into a lowercase hex string. Spaces are removed, at most the first 80 characters are
 * kept, and each character is written as its hex code. For example, "a b" becomes "ab" and then
 * "6162". A null input throws at Replace.
 */
using System.Text;

namespace IxsaLia.NetCore.Encryption.Helpers
{
    public static class ObfuscationHelper
    {
        public static string Obfuscate(string sensitiveData)
        {
            return String2Hex(LeftStr(sensitiveData.Replace(" ", string.Empty), 80));
        }

        private static string String2Hex(string value)
        {
            var sb = new StringBuilder();
            foreach (var chachacter in value)
            {
                sb.Append(CharToHexString(chachacter));
            }

            return sb.ToString().ToLower();
        }

        private static string CharToHexString(char character)
        {
            var value = (int)character;
            // "X2" pads to at least two digits. Characters above 0xFF give three or four digits,
            // so the output length is not always twice the input length.
            return value.ToString("X2");
        }

        private static string LeftStr(string value, int numberOfCharacters)
        {
            return value.Length <= numberOfCharacters ? value : value.Substring(0, numberOfCharacters);
        }
    }
}
