using System.Collections.Generic;
using System.Linq;
using Workpapers.Next.DTOs.Binders;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    /// <summary>
    /// A binder column as rendered; adjustment columns can be split into imported and adjustment
    /// parts.
    /// </summary>
    public class RenderedColumnDto : BinderColumnDto
    {
        /// <summary>
        /// Gets or sets a subset of fully rendered columns.
        /// Columns can be rendered on the server side as "NetAdjustments" by default, but can be rendered as a subset of: "Adjustments" or "Imported"
        /// </summary>
        public RenderedColumnSubset? Subset { get; set; }

        /// <summary>
        /// Returns three columns: imported, adjustment, and the original, which stays unchanged
        /// with its own Subset.
        /// </summary>
        private static RenderedColumnDto[] SplitSubsets(RenderedColumnDto info)
        {
            // MemberwiseClone makes a shallow copy, so reference members are shared by all three
            // columns; only Subset differs.
            RenderedColumnDto adjustedImported = (RenderedColumnDto) info.MemberwiseClone();
            adjustedImported.Subset = RenderedColumnSubset.Imported;

            RenderedColumnDto adjustedAdjustments = (RenderedColumnDto) info.MemberwiseClone();
            adjustedAdjustments.Subset = RenderedColumnSubset.Adjustment;

            // The order imported, adjustment, original decides the order of the three columns.
            return new[] {adjustedImported, adjustedAdjustments, info};
        }

        /// <summary>
        /// Columns are sorted by SortOrder, and each splitting column is replaced by three in a
        /// row; for example sort orders 1 (split) and 2 give five columns.
        /// </summary>
        public static List<RenderedColumnDto> BuildColumns(List<RenderedColumnDto> definedColumns)
        {
            List<RenderedColumnDto> allColumns = new List<RenderedColumnDto>();
            // Ties in SortOrder keep their input order because OrderBy is stable.
            foreach(RenderedColumnDto d in definedColumns.OrderBy(d => d.SortOrder))
            {
                if (d.SplitAdjustmentJournals)
                {
                    allColumns.AddRange(SplitSubsets(d));
                }
                else allColumns.Add(d);
            }

            return allColumns;
        }
    }
}
