/*
 * Three async hooks, for import, link and removal, each taking the index sheet, the target sheet
 * and the selection. Removal also takes a sort id.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Model;

namespace Workpapers.Next.Import
{
    internal interface IImportCommand
    {
        Task RunOnImport(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection);
        Task RunOnLink(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection);
        Task RunOnRemoval(Worksheet index, Worksheet worksheet, WorkpaperSelectionResult selectionResult, string sortId);
    }
}
