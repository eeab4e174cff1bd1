/*
 * Insert before or after a target, with Before as the zero default.
 */
namespace Workpapers.Next.DTOs.Export
{
    public enum InsertLocation
    {
        Before = 0,
        After = 1,
    }
}
