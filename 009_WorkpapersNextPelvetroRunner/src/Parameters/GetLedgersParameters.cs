/*
 * Defines the ledgers verb. Program calls PelvetroService.GetLedgers for one account over a date
 * range and writes the JSON result to TempFilePath.
 */
using System;
using CommandLine;

namespace Workpapers.Next.PelvetroRunner.Parameters
{
    [Verb("ledgers", false, HelpText = "Get ledgers")]
    class GetLedgersParameters : IParameters
    {
        [Option('t', Required = true, HelpText = "The path to the temp file to save result")]
        public string TempFilePath { get; set; }

        [Option('l', Required = true, HelpText = "Ledger file path")]
        public string LedgerFilePath { get; set; }

        /// <summary>
        /// The parser converts the start and end date strings to DateTime. An unparsable date
        /// becomes a parse error, and Main returns exit code 1.
        /// </summary>
        [Option('s', Required = true, HelpText = "Ledger start date")]
        public DateTime StartDate { get; set; }

        [Option('e', Required = true, HelpText = "Ledger end date")]
        public DateTime EndDate { get; set; }

        [Option('a', Required = true, HelpText = "Account Id")]
        public string AccountId { get; set; }

    }
}
