/*
 * Defines the trial-balance verb. Program calls PelvetroService.GetTrialBalance with the date
 * range and an import mode, then writes the JSON result to TempFilePath.
 */
using System;
using CommandLine;
using Workpapers.Next.PelvetroServices.Model;

namespace Workpapers.Next.PelvetroRunner.Parameters
{
    [Verb("trial-balance", false, HelpText = "Get trial balance")]
    class GetTrialBalanceParameters : IParameters
    {
        [Option('t', Required = true, HelpText = "The path to the temp file to save result")]
        public string TempFilePath { get; set; }

        [Option('l', Required = true, HelpText = "Ledger file path")]
        public string LedgerFilePath { get; set; }

        [Option('s', Required = true, HelpText = "Trial balance start date")]
        public DateTime StartDate { get; set; }

        [Option('e', Required = true, HelpText = "Trial balance end date")]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// This is required, and it must name an XpaImportMode member. A value that does not match
        /// fails parsing, and no service call is made.
        /// </summary>
        [Option('i', Required = true, HelpText = "Trial balance import mode")]
        public XpaImportMode ImportMode { get; set; }
    }
}
