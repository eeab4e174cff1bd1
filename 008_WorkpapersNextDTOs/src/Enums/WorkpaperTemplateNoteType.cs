/*
 * Byte-backed note type with one member, Feedback, which is also its default value.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum WorkpaperTemplateNoteType : byte
    {
        Feedback = 0
    }
}
