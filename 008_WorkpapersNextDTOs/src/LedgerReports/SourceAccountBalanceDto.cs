/*
 * Defines a chain of account balance DTOs: a light form keyed by AccountId, a full form that adds
 * classification, number, name and parent, and two derived forms that pair Balance with a second
 * figure. Each derived type can copy a full balance through its constructor and exposes the gap
 * between the two figures as a computed nullable value.
 */
using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.LedgerReports;

namespace Workpapers.Next.DTOs.LedgerReports
{
    public class SourceAccountBalanceLightDto
    {
        public Guid AccountId { get; set; }

        public int? AccountTypeId { get; set; }

        public decimal Balance { get; set; }

        public decimal Quantity { get; set; }

        /// <summary>
        /// System.Text.Json skips this computed flag when writing and when reading, so it never
        /// appears in serialized output.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public bool HasBalance => Balance != decimal.Zero || Quantity != decimal.Zero;

        public override string ToString()
        {
            return $"{AccountId}: {Balance:C}";
        }
    }

    public class SourceAccountBalanceDto : SourceAccountBalanceLightDto
    {
        public Classification Classification { get; set; }

        public string AccountNo { get; set; }

        public string AccountName { get; set; }

        public Guid? ParentAccountId { get; set; }

        public override string ToString()
        {
            return $"{AccountNo} {AccountName}: {Balance:C}";
        }
    }

    public class SourceAccountBalanceWithAdjustmentsDto : SourceAccountBalanceDto
    {
        public SourceAccountBalanceWithAdjustmentsDto()
        { 
        }

        /// <summary>
        /// Copies the base fields one at a time. Passing null throws a NullReferenceException at
        /// the first read.
        /// </summary>
        public SourceAccountBalanceWithAdjustmentsDto(SourceAccountBalanceDto accountBalance)
        {
            AccountId = accountBalance.AccountId;
            AccountTypeId = accountBalance.AccountTypeId;
            Balance = accountBalance.Balance;
            Quantity = accountBalance.Quantity;
            Classification = accountBalance.Classification;
            AccountNo = accountBalance.AccountNo;
            AccountName = accountBalance.AccountName;
        }

        /// <summary>
        /// Left out of JSON output when null; AdjustmentBalance is then null as well.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
        public decimal? ImportedBalance { get; set; }

        /// <summary>
        /// Uses lifted nullable subtraction: a Balance of 120 with an ImportedBalance of 100 gives
        /// 20, and a null ImportedBalance gives null.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
        public decimal? AdjustmentBalance => Balance - ImportedBalance;
    }

    public class SourceAccountComparisonBalanceDto : SourceAccountBalanceDto
    {
        public SourceAccountComparisonBalanceDto()
        {
        }

        public SourceAccountComparisonBalanceDto(SourceAccountBalanceDto accountBalance)
        {
            AccountId = accountBalance.AccountId;
            AccountTypeId = accountBalance.AccountTypeId;
            Balance = accountBalance.Balance;
            Quantity = accountBalance.Quantity;
            Classification = accountBalance.Classification;
            AccountNo = accountBalance.AccountNo;
            AccountName = accountBalance.AccountName;
        }

        public decimal? ComparisonBalance { get; set; }

        /// <summary>
        /// A Balance of 500 against a ComparisonBalance of 450 gives 50. The result is null when no
        /// comparison figure is set.
        /// </summary>
        public decimal? Difference => Balance - ComparisonBalance;
    }
}
