/*
 * Note progress states 0 to 3 in a byte, with Pending as default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum WorkpaperRecordTemplateNoteStatus : byte
    {
        Pending = 0,
        InProgress = 1,
        RequiresDevelopment = 2,
        Complete = 3
    }
}
