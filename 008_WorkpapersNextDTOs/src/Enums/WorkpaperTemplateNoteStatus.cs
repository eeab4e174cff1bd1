/*
 * Byte-backed note status with values 0 to 3, so an unset field reads as Pending.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum WorkpaperTemplateNoteStatus : byte
    {
        Pending = 0,
        InProgress = 1,
        RequiresDevelopment = 2,
        Complete = 3
    }
}
