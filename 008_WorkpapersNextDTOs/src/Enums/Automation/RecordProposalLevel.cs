/*
 * Optional, Recommended and Mandatory are 1 to 3, so they compare in that order.
 */
namespace Workpapers.Next.DTOs.Enums.Automation
{
    public enum RecordProposalLevel : byte
    {
        Optional = 1,
        Recommended = 2,
        Mandatory = 3
    }
}
