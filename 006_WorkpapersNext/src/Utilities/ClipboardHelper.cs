using System.Text;
using System.Windows.Forms;

namespace Workpapers.Next.Utilities
{
    /// <summary>
    /// Puts text on the clipboard as HTML, for programs that paste formatting (Outlook, Word,
    /// Excel), and as plain text for the rest.
    /// </summary>
    public static class ClipboardHelper
    {
        private const string HeaderFormat =
            "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";

        private const string StartFragment = "<!--StartFragment-->";
        private const string EndFragment = "<!--EndFragment-->";

        public static void CopyToClipboard(string html, string plainText)
        {
            var dataObject = new DataObject();
            dataObject.SetData(DataFormats.Html, ToClipboardHtml(html));
            dataObject.SetData(DataFormats.UnicodeText, plainText);
            Clipboard.SetDataObject(dataObject, true);
        }

        /// <summary>
        /// The clipboard's HTML format: a header giving the byte offsets (in UTF-8) of the document
        /// and of the fragment within it.
        /// </summary>
        private static string ToClipboardHtml(string html)
        {
            var headerLength = string.Format(HeaderFormat, 0, 0, 0, 0).Length;
            var prefix = "<html><body>" + StartFragment;
            var suffix = EndFragment + "</body></html>";

            var startHtml = headerLength;
            var startFragment = startHtml + Encoding.UTF8.GetByteCount(prefix);
            var endFragment = startFragment + Encoding.UTF8.GetByteCount(html);
            var endHtml = endFragment + Encoding.UTF8.GetByteCount(suffix);

            return string.Format(HeaderFormat, startHtml, endHtml, startFragment, endFragment) + prefix + html + suffix;
        }
    }
}
