/*
 * Describes a custom total row for a trial balance export. It records the row's ledger side and
 * section, the master accounts required before it is inserted, and where it is inserted. It also
 * holds the accounts listed as calculation parameters and the calculation itself.
 * RowInsertProperties extends MasterAccountProperties, so each insert position also identifies an
 * account by classification or account type.
 */
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Export
{
    public class CustomTotalRowDto
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public LedgerSide LedgerSide { get; set; }
        public TrialBalanceSection Section { get; set; }
        public MasterAccountProperties[] InsertRequirements { get; set; }
        public RowInsertProperties InsertPositionProperties { get; set; }
        public CalculationProperties CalculationProperties { get; set; }
        public TotalRowType Type { get; set; }
    }

    public class MasterAccountProperties
    {
        public Classification Classification { get; set; } // Must be set if AccountTypeId is not
        public int? AccountTypeId { get; set; } // Must be set if Classification is not
    }

    public class RowInsertProperties : MasterAccountProperties
    {
        public InsertLocation InsertLocation { get; set; }
    }

    public class CalculationProperties
    {
        public RowInsertProperties[] CalculationParamMasterAccounts { get; set; }
        /// <summary>
        /// A delegate that maps a jagged array of nullable decimals to one nullable decimal array,
        /// so the row's arithmetic is supplied as code rather than stored as data.
        /// </summary>
        public Func<decimal?[][], decimal?[]> Calculation { get; set; }
    }
}
