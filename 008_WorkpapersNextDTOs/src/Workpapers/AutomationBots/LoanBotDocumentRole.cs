/*
 * Document roles for the loan bot; one member at value 1.
 */
namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public enum LoanBotDocumentRole
    {
        LoanDocument = 1
    }
}
