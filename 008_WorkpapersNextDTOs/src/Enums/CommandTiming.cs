/*
 * Whether a command runs during or after the insert process; zero means during.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum CommandTiming : byte
    {
        DuringInsertProcess = 0,
        PostInsertProcess = 1
    }
}
