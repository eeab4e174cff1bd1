/*
 * Defines the accounting-file verb. Program passes LedgerFilePath to
 * PelvetroService.GetAccountingFile and writes the JSON result to TempFilePath.
 */
using CommandLine;

namespace Workpapers.Next.PelvetroRunner.Parameters
{
    [Verb("accounting-file", false, HelpText = "Get accounting file")]
    class GetAccountingFileParameters : IParameters
    {
        [Option('t', Required = true, HelpText = "The path to the temp file to save result")]
        public string TempFilePath { get; set; }

        [Option('l', Required = true, HelpText = "Ledger file path")]
        public string LedgerFilePath { get; set; }
    }
}
