/*
 * Models one row of an accounts index view, which may be a source account, a workpaper record, a
 * header, a total or a custom total. Rows form a tree through ParentId and Hierarchy, a list of
 * ancestor ids that ends with the row's own id, as the custom total constructor shows. IsChildOf
 * tests ancestry against that list, and AssignHeaderRecordToTotalRow rewrites the list so that a
 * total row stops matching its header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Export
{
    public class IndexAccountsViewRow
    {
        public string Id { get; set; }
        public string SourceAccountId { get; set; }
        public LinkedSourceAccount SourceAccount { get; set; }
        public Guid? WorkpaperRecordId { get; set; }
        public LinkedWorkpaperRecord WorkpaperRecord { get; set; }
        public bool IsTotal { get; set; }
        public string DisplayName { get; set; }
        public bool IsPercentage { get; set; }
        
        public bool IsRoot => ParentId == null;
        public List<string> Hierarchy { get; set; } // ids of parent records down the tree
        public int HierarchyCount => Hierarchy?.Count ?? 0;
        public string ParentId { get; set; }
        public bool IsHeader => !IsTotal && SourceAccount?.IsHeader == true;
        public bool IsCustom { get; set; }
        public LedgerSide Ledgerside{ get; set; }
        public IndexAccountRowBalance[] AccountBalances { get; set; } = [];

        public bool DisplayNameShouldBeBold => IsHeader || IsTotal || IsCustom;

        public bool IsWorkpaperRecord => WorkpaperRecordId != null;

        public bool IsSourceAccount => SourceAccountId != null && !IsTotal;

        public bool HasWorksheet => WorkpaperRecord?.WorksheetId != null;

        public int SortOrder { get; set; }

        public IndexAccountsViewRow() { }

        public IndexAccountsViewRow(CustomTotalRowDto customTotalRow)
        {
            Id = customTotalRow.Id;
            DisplayName = customTotalRow.DisplayName;
            Ledgerside = customTotalRow.LedgerSide;
            IsCustom = true;
            IsPercentage = customTotalRow.Type == TotalRowType.CalculationPercentage;
            Hierarchy = [customTotalRow.Id];
            SortOrder = 0;
        }

        public bool IsChildOf(IndexAccountsViewRow row)
        {
            if (row == null) return false;
            // The row's own id is the last entry of its Hierarchy, so this checks the same
            // position here; with row ['A','B'] and this ['A','B','C'], index 1 holds 'B', giving
            // true, and deeper descendants also match; row needs a non-empty Hierarchy.
            var index = row.HierarchyCount - 1;

            return HierarchyCount > index + 1 && Hierarchy[index] == row.Id;
        }

        /// <summary>
        /// Assign the parent header the 'Total' + parent.id so it doesnt clash and only get the child of the parent
        /// </summary>
        public void AssignHeaderRecordToTotalRow(IEnumerable<IndexAccountsViewRow> headers)
        {            
            var parent = headers.FirstOrDefault(r => r.Id == ParentId);

            if (parent != null)
            {
                // Hierarchy must still hold the parent id; once it is swapped for 'Total' plus
                // that id, IsChildOf no longer pairs this row with the header.
                var index = Hierarchy.FindIndex(id => id == parent.Id);
                Hierarchy[index] = "Total" + parent.Id;
            }
        }
    }

    public class IndexAccountRowBalance
    {
        public decimal? Balance { get; set; }

        public bool IsPercentage { get; set; } = false;

        public bool ShowIfNull { get; set; } = false;
    }
}
