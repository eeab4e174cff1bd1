/*
 * Defines the years verb. Program opens a PelvetroService on LedgerFilePath, calls GetYears, and
 * saves the JSON to TempFilePath.
 */
using CommandLine;

namespace Workpapers.Next.PelvetroRunner.Parameters
{
    [Verb("years", false, HelpText = "Get years")]
    class GetYearsParameters : IParameters
    {
        [Option('t', Required = true, HelpText = "The path to the temp file to save result")]
        public string TempFilePath { get; set; }

        [Option('l', Required = true, HelpText = "Ledger file path")]
        public string LedgerFilePath { get; set; }
    }
}
