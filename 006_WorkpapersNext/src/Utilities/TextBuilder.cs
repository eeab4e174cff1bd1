using System.Text;

namespace Workpapers.Next.Utilities
{
    /// <summary>
    /// Keeps an HTML copy and a plain-text copy in step, so the clipboard can carry both formats.
    /// </summary>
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

        public void AddRegularLine(string text)
        {
            // Null or empty text adds nothing to either copy. Use AddBlankLine for an empty line.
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

        public override string ToString()
        {
            return _plainSb.ToString();
        }

        public string ToUriString()
        {
            // Percent-encodes line breaks so the text can sit in a URI, e.g. "a\r\nb" becomes
            // "a%0D%0Ab". Other characters stay as they are.
            return _plainSb.ToString().Replace("\r\n", "%0D%0A");
        }

        public string ToHtmlString()
        {
            return _htmlSb.ToString();
        }
    }
}
