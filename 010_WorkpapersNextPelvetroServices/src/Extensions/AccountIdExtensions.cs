/*
 * Splits account ids of the form code/subcode on the slash, e.g. "1000/01" gives code "1000" and
 * subcode "01".
 */
namespace Workpapers.Next.PelvetroServices.Extensions
{
    internal static class AccountIdExtensions
    {
        public static string GetAccountCode(this string accountId)
        {
            return accountId.Split('/')[0];
        }
        public static string GetAccountSubCode(this string accountId)
        {
            var split = accountId.Split('/');
            // Ids with more than one slash, or a blank part after the slash, count as having no
            // subcode, and "1000" returns null.
            if (split.Length == 2 && !string.IsNullOrWhiteSpace(split[1]))
            {
                return split[1];
            }
            return null;
        }
        public static bool HasAccountSubCode(this string accountId)
        {
            var split = accountId.Split('/');
            return split.Length == 2 && !string.IsNullOrWhiteSpace(split[1]);
        }
    }
}
