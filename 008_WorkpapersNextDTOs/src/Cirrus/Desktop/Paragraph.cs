/*
 * Numbered block of text content, as listed in a policy's paragraphs.
 */
namespace Workpapers.Next.DTOs.Cirrus.Desktop
{
    public class Paragraph
    {
        public int Id { get; set; }
        public string Content { get; set; }
    }
}
