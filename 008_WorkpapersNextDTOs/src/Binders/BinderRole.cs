/*
 * Binder roles numbered from 1, so default(BinderRole) is 0 and matches no member.
 */
namespace Workpapers.Next.DTOs.Binders
{
    public enum BinderRole
    {
        Partner = 1,
        Manager = 2,
        Reviewer = 3,
        Preparer = 4
    }
}
