using System.Linq;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.Common.Constants.NamedRanges;
using Workpapers.Next.Model;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Workpapers.Next.Import.General
{
    /// <summary>
    /// Removes the rows a template flags for deletion on import: every sheet-scoped name starting
    /// with Tm_SWPdelete loses its rows, and the name goes with them.
    /// </summary>
    public class DeleteFlaggedRanges : IImportCommand
    {
        public Task RunOnImport(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection)
        {
            bool isProtected = ws.ProtectContents;

            if (isProtected)
                ws.Unprotect();

            try
            {
                // Deleting rows moves the cells below, so the names are looked up again after each
                // deletion instead of being read once.
                Name flagged;
                while ((flagged = FindFlaggedName(ws)) != null)
                {
                    Range range = null;
                    Range rows = null;
                    try
                    {
                        var flaggedName = flagged.Name;
                        // A name that refers to no range (e.g. #REF!) throws here, and is only
                        // removed.
                        try
                        {
                            range = flagged.RefersToRange;
                        }
                        catch
                        {
                            range = null;
                        }

                        // The name is removed before its rows, so it is not left behind as #REF!.
                        flagged.Delete();

                        if (range != null)
                        {
                            Log.Debug("Deleting rows of flagged range {Name} on {Sheet}", flaggedName, ws.Name);
                            rows = range.EntireRow;
                            rows.Delete();
                        }
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref rows, "rows", false);
                        ComHelper.ReleaseCom(ref range, "range", false);
                        ComHelper.ReleaseCom(ref flagged, "name", false);
                    }
                }
            }
            finally
            {
                if (isProtected)
                    ws.ProtectSheet(true);
            }

            return Task.CompletedTask;
        }

        public Task RunOnLink(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection)
        {
            return Task.CompletedTask;
        }

        public Task RunOnRemoval(Worksheet index, Worksheet worksheet, WorkpaperSelectionResult selectionResult, string sortId)
        {
            return Task.CompletedTask;
        }

        private static Name FindFlaggedName(Worksheet ws)
        {
            Names names = ws.Names;
            try
            {
                // COM collections are 1-based, so index i maps to Item(i + 1).
                for (int i = 0; i < names.Count; i++)
                {
                    Name name = names.Item(i + 1);
                    // Sheet-scoped names come back as "Sheet!Name"; the part after the last '!'
                    // is matched.
                    if (name.Name.Split('!').Last().StartsWith(WorksheetNamedRanges.Delete))
                    {
                        return name;
                    }

                    ComHelper.ReleaseCom(ref name, "name");
                }

                return null;
            }
            finally
            {
                ComHelper.ReleaseCom(ref names, "names");
            }
        }
    }
}
