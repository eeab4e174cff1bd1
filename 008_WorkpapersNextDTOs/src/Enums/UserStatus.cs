/*
 * Invitation and account states 0 to 3 in a byte; NotInvited is the default.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum UserStatus : byte
    {
        NotInvited = 0,
        InvitePending = 1,
        InviteExpired = 2,
        ActiveAccount = 3
    }
}
