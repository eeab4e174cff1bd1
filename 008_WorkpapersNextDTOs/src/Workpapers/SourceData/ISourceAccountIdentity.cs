/*
 * Settable identity of a source account: its id, its own and its export number and name, an export
 * code, and its classification and ledger side.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    public interface ISourceAccountIdentity
    {
        Guid Id { get; set; }

        string AccountNo { get; set; }
        string AccountName { get; set; }

        string ExportAccountNo { get; set; }
        string ExportAccountName { get; set; }
        string ExportCode { get; set; }

        Classification Classification { get; set; }
        /// <summary>
        /// Nullable, so an account can hold neither the current nor the non-current split.
        /// </summary>
        CurrentClassification? CurrentClassification { get; set; }
        LedgerSide LedgerSide { get; set; }
    }
}
