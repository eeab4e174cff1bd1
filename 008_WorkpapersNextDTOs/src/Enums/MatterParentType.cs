/*
 * Parent kinds for a matter, numbered from 1; zero matches no member.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum MatterParentType
    {
        Binder = 1,
        Record = 2,
        Sheet = 3
    }
}
