/*
 * Import or export direction for a source, with Import as zero.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum SourceMode
    {
        Import = 0,
        Export = 1
    }
}
