/*
 * Records an index entry that points at a sheet already in the workbook, found by the selected
 * template's title. That sheet's id becomes the record's Ref. An existing index record with the
 * same Ref can supply the template, and LinkService.RunCommands then runs against the sheet id.
 * Nothing happens when no template is selected.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.Import;
using Workpapers.Next.Model;

namespace Workpapers.Next.Utilities.Inserters
{
    public class LinkToExistingSheetInserter : WorkpaperRecordInserter
    {
        protected override async Task Execute(InserterParams param, Workbook wb, Worksheet index)
        {
            if (param.SelectionResult.TemplateDetailedWorkpaper == null)
            {
                return;
            }

            string sheetId = SheetUtils.GetSheetId(SheetUtils.GetSheetFromName(wb, param.SelectionResult.TemplateDetailedWorkpaper.Title, false));
            var repo = new WorkpaperRecordRepository(index);

            // The first index record with this Ref that has a Template decides which template
            // definition applies; its id is copied to the new record only when the new record has
            // none.
            WorkpaperRecord linkedRecord = repo.ReadAll().FirstOrDefault(r => r.Ref == sheetId && !string.IsNullOrEmpty(r.Template));

            if (linkedRecord != null)
            {
                WorkpaperTemplateDetailed template = AppState.TemplatesHouse.Worksheets.FirstOrDefault(s => s.TemplateId == linkedRecord.Template);
                if (template != null)
                {
                    param.SelectionResult.TemplateDetailedWorkpaper = template;
                    if (string.IsNullOrEmpty(param.WorkpaperRecord.Template))
                    {
                        param.WorkpaperRecord.Template = template.TemplateId;
                    }
                }
            }

            // For starter versions below 2.2, a title beginning with a code is split on spaces: A1
            // Bank Reconciliation gives Links A1 and title Bank Reconciliation. A1Bank also
            // matches and gives Links A1Bank with an empty title.
            if (Regex.IsMatch(param.WorkpaperRecord.VisibleTitle, @"^[A-Z]{1,2}\d+\s*\S{1,}") && param.Config.StarterVersion < new Version(2, 2))
            {
                string[] splitTitle = param.WorkpaperRecord.VisibleTitle.Split(' ');
                param.WorkpaperRecord.Links = splitTitle[0];
                param.WorkpaperRecord.SetTitle(param.Config.ApplicationType.Mode, string.Join(" ", splitTitle.Skip(1)));
            }

            param.WorkpaperRecord.Ref = sheetId;
            repo.Create(param.WorkpaperRecord, param.InsertRow, param.TemplateRow);

            await LinkService.RunCommands(param.SelectionResult, wb, sheetId, false);
        }
    }
}
