/*
 * Settable stage code and integer role for an automation run.
 */
namespace Workpapers.Next.DTOs.Interfaces.AutomationBots
{
    public interface IAutomationRunParamModel
    {
        string StageCode { get; set; }
        int Role { get; set; }
    }
}
