/*
 * Builds the same text in two parallel buffers, one as HTML with bold tags and line breaks and one
 * as plain lines. Every Add call writes to both buffers, so they always hold the same lines. The
 * results can be put on the clipboard in both formats at once, or read back as plain, HTML or
 * URI-escaped text.
 */
using System.Text;

namespace Workpapers.Next.Utilities
{
    public class TextBuilder
    {
        private readonly StringBuilder _htmlSb;
        private readonly StringBuilder _plainSb;

        public TextBuilder()
        {
            _htmlSb = new StringBuilder();
            _plainSb = new StringBuilder();
        }

        public void AddBoldLine(string text)
        {
            _htmlSb.AppendLine("<b>" + text + "</b><br />");
            _plainSb.AppendLine(text);
        }

        /// <summary>
        /// Null or empty text adds nothing to either buffer, not even a line break, so callers need
        /// AddBlankLine to get a gap.
        /// </summary>
        public void AddRegularLine(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                _htmlSb.AppendLine(text + "<br />");
                _plainSb.AppendLine(text);
            }
           
           
        }

        public void AddBlankLine()
        {
            _htmlSb.AppendLine("<br />");
            _plainSb.AppendLine(string.Empty);
        }


        public void CopyToClipboard()
        {
            ClipboardHelper.CopyToClipboard(_htmlSb.ToString(), _plainSb.ToString());
        }

        /// <summary>
        /// Returns only the plain-text form, not the HTML.
        /// </summary>
        public override string ToString()
        {
            return _plainSb.ToString();
        }

        public string ToUriString()
        {
            // Percent-encodes the text so it can sit in a URI, e.g. "a\r\nb & c" becomes
            // "a%0D%0Ab%20%26%20c".
            return System.Uri.EscapeDataString(_plainSb.ToString());
        }

        public string ToHtmlString()
        {
            return _htmlSb.ToString();
        }
    }
}
