/*
 * Defines the ledger-file verb. Unlike the other verbs it takes no ledger path, because its job is
 * to produce one through PelvetroVb6.GetLedgerFilePath.
 */
using CommandLine;

namespace Workpapers.Next.PelvetroRunner.Parameters
{
    [Verb("ledger-file", false, HelpText = "Get ledger file path")]
    class GetLedgerFilePathParameters : IParameters
    {
        [Option('t', Required = true, HelpText = "The path to the temp file to save result")]
        public string TempFilePath { get; set; }

        /// <summary>
        /// This is a switch, so it is false unless -x is given on the command line.
        /// </summary>
        [Option('x', Required = false, HelpText = "Use XPA DLL")]
        public bool UseXpa { get; set; }
    }
}
