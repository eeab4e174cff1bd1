/*
 * Maps an account Classification to its ledger side and trial balance section. IsBalanceSheet is
 * the base test, by enum order up to Equity, and GetLocation, IsInLocation and IsProfitAndLoss all
 * derive from it, so every value lands in exactly one section. WhereIsInLocation makes the same
 * split inside a query.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Workpapers.Next.DTOs.Export;

namespace Workpapers.Next.DTOs.Enums
{
    public static class ClassificationExtensions
    {
        public static LedgerSide GetLedgerSide(this Classification classification)
        {
            // Unspecified and any unnamed value both throw, so callers must assign a real
            // classification first; Other counts as a debit.
            return classification switch
            {
                Classification.Asset or Classification.Expense or Classification.COGS or Classification.Other =>
                    LedgerSide.Debit,
                Classification.Revenue or Classification.Equity or Classification.Liability => LedgerSide.Credit,
                Classification.Unspecified => throw new ArgumentException(
                    "Account must be assigned a valid classification.", nameof(classification)),
                _ => throw new ArgumentException("Account must be assigned a valid classification.",
                    nameof(classification))
            };
        }

        public static TrialBalanceSection GetLocation(this Classification classification)
        {
            return IsBalanceSheet(classification) ? TrialBalanceSection.BalanceSheet : TrialBalanceSection.ProfitAndLoss;
        }

        public static bool IsInLocation(this Classification classification, TrialBalanceSection location)
        {
            // Any location other than BalanceSheet is treated as profit and loss.
            return location == TrialBalanceSection.BalanceSheet ? IsBalanceSheet(classification) : IsProfitAndLoss(classification);
        }

        public static IQueryable<T> WhereIsInLocation<T>(this IQueryable<T> query, TrialBalanceSection location)
            where T : IClassification
        {
            // The filter is a plain integer comparison inside the expression, which a query
            // provider can translate; values up to 3 go to the balance sheet, and 4 and above go
            // to profit and loss.
            return location == TrialBalanceSection.BalanceSheet ? 
                    query.Where(x => (int)x.Classification <= 3) 
                    :
                    query.Where(x => (int)x.Classification > 3);
        }

        /// <summary>
        /// Relies on enum order: everything up to and including Equity is a balance sheet
        /// classification.
        /// </summary>
        public static bool IsBalanceSheet(this Classification classification)
        {
            return classification <= Classification.Equity;
        }

        public static bool IsProfitAndLoss(this Classification classification)
        {
            return !IsBalanceSheet(classification);
        }
    }
}
