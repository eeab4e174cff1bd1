/*
 * Holds the AES key and IV strings AuthClient uses for stored refresh tokens.
 */
namespace IxsaLia.Identity.DesktopClient
{
    internal static class EncryptionConstants
    {
        internal const string TokenEncryptionKey = "REPLACE_WITH_32_CHAR_TOKEN_KEY__";
        internal const string TokenInitialisationVector = "REPLACE_WITH_IV_";
    }
}
