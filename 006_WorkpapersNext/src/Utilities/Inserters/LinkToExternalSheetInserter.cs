/*
 * Imports a worksheet from the file named in the selection and records it in the index, using the
 * Links and Ref values found on the selection's own record. Outside trial balance mode,
 * AddGLReferences runs for the new index row and the imported sheet. The sheet's rows and columns
 * are then shown or hidden.
 */
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

using Workpapers.Next.Common;
using Workpapers.Next.Import;
using Workpapers.Next.Model;

namespace Workpapers.Next.Utilities.Inserters
{
    public class LinkToExternalSheetInserter : WorkpaperRecordInserter
    {
        protected override Task Execute(InserterParams param, Workbook wb, Worksheet index)
        {
            Worksheet importWS = null;
            try
            {
                importWS = ImportService.Import(param.SelectionResult,
                                                param.SelectionResult.FileName,
                                                out _);
                // A failed import adds no index row; the finally block still runs on this early
                // return.
                if (importWS == null)
                {
                    return Task.CompletedTask;
                }

                param.WorkpaperRecord.Links = param.SelectionResult.WorkpaperRecord.Links;
                param.WorkpaperRecord.Ref = param.SelectionResult.WorkpaperRecord.Ref;
                new WorkpaperRecordRepository(index).Create(param.WorkpaperRecord, param.InsertRow, param.TemplateRow);

                if (param.Config.ApplicationType.Mode != Mode.TrialBalance)
                {
                    Common.Utils.AddGLReferences(index, importWS, param.InsertRow);
                }

                importWS.ShowHideRowsAndColumns();
            }
            finally
            {
                // Released whether the import succeeded, returned null or threw.
                ComHelper.ReleaseCom(ref importWS);
            }
            return Task.CompletedTask;
        }
    }
}
