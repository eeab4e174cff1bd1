/*
 * Writes a new index row for the record, with a freshly generated GUID as its Ref and
 * HasRolledOver set to true, passing InsertRow and TemplateRow to the repository; no sheet or link
 * is created.
 */
using System;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

using Workpapers.Next.Common;
using Workpapers.Next.Model;

namespace Workpapers.Next.Utilities.Inserters
{
    public class CommentInserter : WorkpaperRecordInserter
    {
        protected override Task Execute(InserterParams param, Workbook wb, Worksheet index)
        {
            param.WorkpaperRecord.Ref = Guid.NewGuid().ToString();
            param.WorkpaperRecord.HasRolledOver = true;
            new WorkpaperRecordRepository(index).Create(param.WorkpaperRecord, param.InsertRow, param.TemplateRow);

            return Task.CompletedTask;
        }
    }
}
