/*
 * Lists the command names passed as the first argument to the runner process by
 * PelvetroRunnerService.GetFromPelvetro.
 */
namespace Workpapers.Next.Services.Connections.Pelvetro
{
    public class PelvetroCommands
    {
        public const string GetLedgerFile = "ledger-file";
        public const string GetAccountingFile = "accounting-file";
        public const string GetYears = "years";

        public const string GetClientDetail = "client-detail";
        public const string GetLedgers = "ledgers";
        public const string GetTrialBalance = "trial-balance";
    }
}
