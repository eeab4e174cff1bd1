/*
 * How an account's type is set, inherited, direct or auto, stored in a byte.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum AccountTypeMode : byte
    {
        Inherited = 0,
        Direct = 1,
        Auto = 2
    }
}
