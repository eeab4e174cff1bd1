using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Central.Model.Tax;
using Workpapers.Next.Common;
using Workpapers.Next.Common.Constants.NamedRanges;

namespace Workpapers.Next.Repositories
{
    /// <summary>
    /// Writes the taxonomy-mapped accounts as the ledger report table of the Taxonomy sheet: one
    /// column per TaxonomyNamedRanges name, its header the column text after the dot, and a
    /// workbook-level name over each column's data so the workpapers' formulas can look it up.
    /// </summary>
    internal class TaxonomyReportRowRepository
    {
        private static readonly (string Name, Func<TaxonomyReportRow, object> Value)[] Columns =
        {
            (TaxonomyNamedRanges.SourceAccountId, r => r.SourceAccountId.ToString()),
            (TaxonomyNamedRanges.AccountNo, r => r.AccountNo),
            (TaxonomyNamedRanges.AccountName, r => r.AccountName),
            (TaxonomyNamedRanges.TaxonomyId, r => r.TaxonomyId),
            (TaxonomyNamedRanges.TaxonomyName, r => r.Taxonomy),
            (TaxonomyNamedRanges.PrimaryProduction, r => r.IsPrimaryProduction),
            (TaxonomyNamedRanges.NonDeductible, r => r.IsNonDeductible),
            (TaxonomyNamedRanges.Balance, r => Convert.ToDouble(r.Balance))
        };

        private readonly Worksheet _sheet;

        public TaxonomyReportRowRepository(Worksheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>
        /// Replaces the table with the given rows; the names always cover at least the first data
        /// row, so formulas over an empty report still find them.
        /// </summary>
        public void RefreshTaxonomy(List<TaxonomyReportRow> taxonomyRows)
        {
            var rows = taxonomyRows ?? new List<TaxonomyReportRow>();
            Log.Debug("[Taxonomy] Writing {RowCount} taxonomy rows", rows.Count);

            var header = new object[1, Columns.Length];
            for (var i = 0; i < Columns.Length; i++)
            {
                header[0, i] = Columns[i].Name.Split('.').Last();
            }

            RangeUtils.PasteArrayIntoRange(_sheet, 1, 1, header);
            RangeUtils.PasteArrayIntoRange(_sheet, 2, 1, rows.To2DArray(Columns.Select(c => c.Value).ToArray()));

            var lastRow = Math.Max(rows.Count, 1) + 1;
            var workbook = _sheet.Parent as Workbook;
            Names names = null;
            try
            {
                names = workbook.Names;
                for (var i = 0; i < Columns.Length; i++)
                {
                    var letter = RangeUtils.GetColumnLetter(i + 1);
                    Name name = null;
                    try
                    {
                        // Adding an existing name replaces what it refers to, so a refresh moves the
                        // names onto the recreated sheet.
                        name = names.Add(Columns[i].Name, $"='{_sheet.Name}'!${letter}$2:${letter}${lastRow}");
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref name, "name", false);
                    }
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref names, "names", false);
                ComHelper.ReleaseCom(ref workbook, "workbook", false);
            }
        }
    }
}
