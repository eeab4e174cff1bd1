/*
 * Writes the workbook's workpaper items, each followed by its conversation messages, to the
 * worksheet built from template A13, while Excel's UI is paused and a loader shows. The sheet is
 * found through the Index sheet's record for the template id. When no record exists, the template
 * is inserted after the last row of its section and the sheet is looked up again. COM references
 * are released in finally blocks.
 */
using Microsoft.Office.Interop.Excel;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Workpapers.Central.Model.WorkpaperItems;
using Workpapers.Next.Common;
using Workpapers.Next.Import.Utilities;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;
using Workpapers.Next.Utilities.AutoInserts;
using Workpapers.Next.Utilities.Inserters;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.WorkpaperItems.Commands;

public class PrintItemsCommand : CommandBase
{
  /// <summary>
  /// Reference of the items template in the workbook's house worksheet list. It is also quoted in
  /// the loader text and in the error raised when the template is missing.
  /// </summary>
  private const string WorkpaperItemTemplateReference = "A13";

  private readonly WorkpaperItemsViewModel _viewModel;

  public PrintItemsCommand(WorkpaperItemsViewModel viewModel)
  {
    _viewModel = viewModel;
  }

  public override async void Execute(object parameter)
  {
    Worksheet worksheet = null;
    
    try
    {
      using (new ExcelUiPauser().Pause())
        await UIUtils.RunLoaderAsync(async () =>
        {
          worksheet = await GetItemsSheet();
          // Passing true reads the items fresh from the service rather than from the view model's
          // Items list.
          var section = await GetPrintRecords(true);
          new ModelRepository(worksheet).WriteObject(section);
          worksheet.Select();
        }, "Printing workpaper items to A13");
      
    }
    catch (Exception ex)
    {
      ex.Show();
    }
    finally
    {
      ComHelper.ReleaseCom(ref worksheet);
    }
  }

  private async Task<WorkpaperItemPrintRecords> GetPrintRecords(bool detailed = false)
  {
    if (!_viewModel.WorkbookId.HasValue)
      throw new Exception("This workbook does not yet have a saved id, unable to retrieve workpaper items.");

    // Each item expands to one header record followed by one record per message, in CreatedDate
    // order. For example, an item with two messages yields three records. Message records carry
    // only Detail, Author and Date, and Author falls back to System when the message has no user.
    IEnumerable<WorkpaperItemExpanded> items = detailed ?
      await new WorkpaperItemService().GetWorkpaperItemsForWorkbook(_viewModel.WorkbookId.Value, null, true) :
      _viewModel.Items;
    
    return new WorkpaperItemPrintRecords
    {
      Items = items.SelectMany(s => 
        new List<WorkpaperItemPrintRecord>
      {
        new ()
        {
          Type = s.ItemType.GetDescription(),
          AttentionOf = s.AttentionOfUser?.FullName,
          Status = s.Status.GetDescription(),
          SheetId = s.SheetId,
          Worksheet = s.SheetName?.Name ?? _viewModel.SheetNames.FirstOrDefault(n => n.Id == s.SheetId)?.Name,
          Range = s.Range,
          Title = s.Title,
          Detail = s.Description
        }
      }.Concat(s.Conversation?.Messages?
      .OrderBy(m => m.CreatedDate)
      .ToList().Select(m => new WorkpaperItemPrintRecord
      {
        Detail = m.Content,
        Author = m.User?.FullName ?? "System",
        Date = m.CreatedDate
      }) ?? []).ToList()).ToList()
    };
  }

  private async Task<Worksheet?> GetItemsSheet()
  {
    var template = AppState.WorksheetRepository.GetHouse(_viewModel.Workbook).Worksheets?.FirstOrDefault(w => w.Reference == WorkpaperItemTemplateReference);

    if (template == null)
      throw new Exception("Unable to find the Workpaper Items Template A13");

    var existingSheet = GetExistingItemsSheet(template.Id);

    // An existing sheet is used first, then a freshly inserted one. If both paths give null, the
    // method throws.
    return existingSheet ??
           await DownloadItemsSheet(template) ??
           throw new Exception("Failed to get the items sheet");
  }

  private async Task<Worksheet> DownloadItemsSheet(WorkpaperTemplateDetailed template)
  {
    var workbookConfig = AppState.GetWorkbookConfig(_viewModel.Workbook);
    Worksheet? destinationIndex = null;
    WorkpaperRecordRepository? destinationIndexRepository = null;
    try
    {
      // write to destination index
      destinationIndex = SheetUtils.GetSheetFromName(_viewModel.Workbook, "Index");
      destinationIndexRepository = new WorkpaperRecordRepository(destinationIndex);
      // The template is inserted at the last row of its section in the Index sheet, with that
      // row's record as the selection context.
      var lastSection = AutoInsertUtils.findLastRowInSection(template.Section.Reference!, destinationIndex);
      var lastSectionLine = destinationIndexRepository.ReadFromRow(lastSection);

      var selection = new WorkpaperSelectionResult((Range) destinationIndex.Cells[lastSection, 1])
      {
        WorkpaperRecord = lastSectionLine,
        TemplateDetailedWorkpaper = WorkpaperTemplateDetailed.Cast(template)
      };
      await new WorkpaperTemplateInserter().Execute(selection);

      // After insertion, the new sheet is found the same way as an existing one, through the Index
      // records.
      return GetExistingItemsSheet(template.Id)!;
    }
    finally
    {
      destinationIndexRepository?.Dispose();
      ComHelper.ReleaseCom(ref destinationIndex);
    }
  }
  
  private Worksheet? GetExistingItemsSheet(Guid templateId)
  {
    Worksheet? destinationIndex = null;
    WorkpaperRecordRepository? destinationIndexRepository = null;
    try
    {
      destinationIndex = SheetUtils.GetSheetFromName(_viewModel.Workbook, "Index");
      destinationIndexRepository = new WorkpaperRecordRepository(destinationIndex);

      var sectionLine = destinationIndexRepository
        .ReadAll()
        .FirstOrDefault(r => r.Template == templateId.ToString());

      return sectionLine == null ? null : SheetUtils.GetSheetFromId(_viewModel.Workbook, sectionLine.Ref);
    }
    finally
    {
      destinationIndexRepository?.Dispose();
      ComHelper.ReleaseCom(ref destinationIndex);
    }
  }
}
