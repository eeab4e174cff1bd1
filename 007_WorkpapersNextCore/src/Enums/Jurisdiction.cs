/*
 * Jurisdiction codes stored as a byte, each with a fixed value.
 */
namespace Workpapers.Next.Core.Enums
{
    public enum Jurisdiction : byte
    {
        AU = 1,
        GB = 2,
        NZ = 3,
        FJ = 101,
        PNG = 102
    }
}
