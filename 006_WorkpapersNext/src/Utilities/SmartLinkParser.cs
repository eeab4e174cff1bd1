/*
 * Extracts the URL and link text of the first HTML anchor found anywhere in a string into a
 * SmartLink, returning false when there is none.
 */
using System.Text.RegularExpressions;
using Workpapers.Next.Model;

namespace Workpapers.Next.Utilities
{
    internal static class SmartLinkParser
    {
        /// <summary>
        /// Group 1 is the quoted href value and group 2 the link text, which must contain no
        /// '&lt;'. So &lt;a href='p'&gt;Doc&lt;/a&gt; gives Url p and Text Doc, while a link whose
        /// text holds nested tags does not match.
        /// </summary>
        const string ValidLinkRegex = @"<a\s+(?:[^>]*?\s+)?href=[""'](.*?)[""']>([^<]+)</a>";

        internal static bool TryGetSmartLink(string link, out SmartLink smartLink)
        {
            smartLink = null;
            var match = Regex.Match(link, ValidLinkRegex);

            if (!match.Success)
                return false;

            var url = match.Groups[1].Value;
            var text = match.Groups[2].Value;

            smartLink = new SmartLink { Url = url, Text = text };
            return true;
        }
    }
}
