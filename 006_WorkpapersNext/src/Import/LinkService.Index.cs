using System.Linq;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.Model;

namespace Workpapers.Next.Import
{
    public static partial class LinkService
    {
        private const string FollowHyperlinkAction = "Go_FollowHyperlink";

        /// <summary>
        /// Gives each Index row that stands for a sheet of this workbook a hyperlink in its Links
        /// cell running Go_FollowHyperlink, which goes to that sheet; cells that already hold a
        /// hyperlink keep it. In trial balance mode only the workpaper rows are linked, since the
        /// account rows stand for no sheet.
        /// </summary>
        public static void AddLinksToIndex(Mode mode, Worksheet targetSheet, Worksheet index)
        {
            if (index == null || mode == Mode.None)
            {
                return;
            }

            Log.Debug("Adding index links on {IndexName} after an insert on {TargetName}", index.Name, targetSheet?.Name);

            var linksColumn = RangeUtils.GetColumnInt(RangeUtils.GetColumnInfo(index), "Links");
            if (!linksColumn.HasValue)
            {
                return;
            }

            var records = new WorkpaperRecordRepository(index).ReadAll()
                .Where(r => !string.IsNullOrEmpty(r.Ref) && r.WPType.GetRefFromType() == ReferenceType.Worksheet)
                .Where(r => mode != Mode.TrialBalance || !r.IsTrialBalanceAccount)
                .ToList();

            Range cells = null;
            Hyperlinks indexHyperlinks = null;
            try
            {
                cells = index.Cells;
                indexHyperlinks = index.Hyperlinks;
                foreach (var record in records)
                {
                    var cell = cells[record.ExcelRow, linksColumn.Value] as Range;
                    Hyperlinks cellHyperlinks = null;
                    try
                    {
                        cellHyperlinks = cell?.Hyperlinks;
                        if (cellHyperlinks == null || cellHyperlinks.Count > 0)
                        {
                            continue;
                        }

                        // Adding a hyperlink replaces the display text with the address unless it
                        // is given, so the cell's own text is passed back.
                        var text = cell.Value2?.ToString();
                        indexHyperlinks.Add(cell, string.Empty, FollowHyperlinkAction, "Go to " + record.VisibleTitle, string.IsNullOrEmpty(text) ? (object)System.Type.Missing : text);
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref cellHyperlinks, "cellHyperlinks", false);
                        ComHelper.ReleaseCom(ref cell, "cell", false);
                    }
                }
            }
            finally
            {
                ComHelper.ReleaseCom(ref indexHyperlinks, "indexHyperlinks", false);
                ComHelper.ReleaseCom(ref cells, "cells", false);
            }
        }
    }
}
