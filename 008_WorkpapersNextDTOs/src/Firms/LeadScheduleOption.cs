/*
 * Lead schedule prompt behaviour in a byte, from never prompting to always yes.
 */
namespace Workpapers.Next.DTOs.Firms
{
    public enum LeadScheduleOption : byte
    {
        DoNotPrompt = 0,
        PromptButDefaultToNo = 1,
        PromptButDefaultToYes = 2,
        AlwaysYes = 3
    }
}
