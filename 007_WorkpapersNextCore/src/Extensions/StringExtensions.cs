namespace Workpapers.Next.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The value without leading and trailing white space; null when nothing else is left.
        /// </summary>
        public static string Cleanse(this string value)
        {
            var trimmed = value?.Trim();
            return string.IsNullOrEmpty(trimmed) ? null : trimmed;
        }
    }
}
