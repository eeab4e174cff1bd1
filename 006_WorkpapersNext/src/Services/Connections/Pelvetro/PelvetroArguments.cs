namespace Workpapers.Next.Services.Connections.Pelvetro
{
    /// <summary>
    /// Command-line switches understood by the PelvetroRunner helper process.
    /// </summary>
    public class PelvetroArguments
    {
        // Common
        public const string TempFilePath = "-t";
        public const string LedgerFilePath = "-l";
        public const string UseXpa = "-x";

        // General Ledger
        public const string AccountId = "-a";
        public const string StartDate = "-s";
        public const string EndDate = "-e";
        
        // Accounting File
        public const string XpaImportMode = "-i";
    }
}
