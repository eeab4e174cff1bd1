namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    /// <summary>
    /// Starts at 1.
    /// </summary>
    public enum BotType
    {
        Loan = 1,

        /// <summary>
        /// Bot for calculation IncomeTaxExpense/Provision for a year
        /// </summary>
        IncomeTax = 2
    }
}
