/*
 * Units counted by a subscription; Downloads is 4, leaving 3 unnamed.
 */
namespace Workpapers.Next.DTOs.Enums
{
    public enum SubscriptionUnit
    {
        Unspecified = 0,
        Users = 1,
        Connections = 2,
        Downloads = 4
    }
}
