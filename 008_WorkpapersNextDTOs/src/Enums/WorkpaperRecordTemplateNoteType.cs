/*
 * Template note kinds; Feedback is the only member and the zero default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum WorkpaperRecordTemplateNoteType : byte
    {
        Feedback = 0
    }
}
