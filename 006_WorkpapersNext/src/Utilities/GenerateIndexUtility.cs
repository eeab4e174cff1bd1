/*
 * Fills an index-style workbook's Index sheet with one placeholder row per available section
 * template, and later downloads the template for such a row. GenerateIndex checks the sheet,
 * workbook mode and starter version, and refuses to run twice. It then inserts records section by
 * section through WorkpaperRecordRepository, logging and skipping individual failures.
 * DownloadWorkpaper resolves a row's template, passes it to the shared UI handler, and removes the
 * placeholder record when that handler reports success.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities.AutoInserts;

namespace Workpapers.Next.Utilities
{
    public class GenerateIndexUtility
    {
        public void GenerateIndex()
        {
            var workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
            Worksheet index = null;
            WorkpaperRecordRepository indexRepo = null;

            try
            {
                // Try to get the index, fail with friendly errors
                try
                {
                    // Any failure finding the sheet is replaced by one user-facing message.
                    index = workbook.GetSheetFromName("Index", false);
                    if (index == null)
                        throw new Exception("Index not found");
                }
                catch
                {
                    throw new Exception("Unable to find Index worksheet in active workbook");
                }

                var wbConfig = AppState.GetWorkbookConfig(workbook);
                // Validation failures are ArgumentExceptions, so the outer catch rethrows them
                // without logging.
                if (wbConfig.ApplicationType.Mode != Mode.Index)
                {
                    throw new ArgumentException("Can only generate index in a valid index style workpaper");
                }

                // Versions up to and including 2.2 are rejected.
                if (wbConfig.StarterVersion <= new Version(2, 2))
                {
                    throw new ArgumentException("This starter version does not work with index style generation");
                }

                // Templates without a section are left out, and the rest are grouped by section
                // reference, one group per index section.
                var sectionsWithTemplates = AppState.TemplatesHouse.Worksheets.Where(w => w.Section != null).GroupBy(w =>
                    w.Section.Reference).ToList();

                indexRepo = new WorkpaperRecordRepository(index);

                // Existing undownloaded rows are taken as proof of an earlier run, which stops
                // duplicate insertion.
                if (indexRepo.HasUndownloaded(false))
                {
                    throw new ArgumentException("The index has already been generated.");
                }

                Log.Information("Generating index with {Qty} workpapers",
                    sectionsWithTemplates.Sum(s => s.Count()));

                foreach (var section in sectionsWithTemplates)
                {
                    try
                    {
                        // Rows are inserted starting at the row findLastRowInSection returns, and
                        // a result of 5 or less skips the whole section.
                        var currentRow = AutoInsertUtils.findLastRowInSection(section.Key, index);
                        if (currentRow <= 5)
                        {
                            continue;
                        }

                        // 1 line per workpaper template
                        foreach (var template in section)
                        {
                            try
                            {
                                var wpDto = new WorkpaperRecord();

                                wpDto.SetTitle(wbConfig.ApplicationType.Mode, template.DefaultTitle);
                                wpDto.WPType = WorkpaperType.UndownloadedTemplate;
                                wpDto.Template = template.TemplateId;
                                wpDto.Links = "q";
                                // The mode encodes the section; for example, reference "B" gives
                                // "AddB".
                                wpDto.Mode = $"Add{template.Section.Reference}";
                                


                                indexRepo.Create(wpDto, currentRow, 3, false);
                                // Advancing the row places the templates of one section in their
                                // group order, each below the previous one.
                                currentRow++;
                            }
                            catch (Exception e)
                            {
                                // A failing template is logged and skipped, so the index can end
                                // up partly generated.
                                Log.Error(e, "Error adding workpaper {DefaultTitle} to index during index generation",
                                    template.DefaultTitle);
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        Log.Error(e,
                            "Error adding workpapers for section {section} to index during index generation",
                            section.Key);
                    }
                }
            }
            catch (Exception e)
            {
                // Don't log defined exceptions
                if (!(e is ArgumentException))
                {
                    Log.Error(e, "Error generating index");
                }

                throw; // rethrow so that the modal can handle it
            }
            finally
            {
                // The repository is disposed and the COM references released on every path.
                indexRepo?.Dispose();
                ComHelper.ReleaseCom(ref index, "index");
                ComHelper.ReleaseCom(ref workbook, "activeWorkbook");
            }
        }

        /// <summary>
        /// Matches record.Template against the currently loaded templates. If none matches, it
        /// throws with a message asking the user to wait and retry.
        /// </summary>
        public async Task DownloadWorkpaper(Range target, Worksheet index, WorkpaperRecord record)
        {
            Log.Logger.AddThreadDetails().Information("Downloading template (for a generated index)");

            var wbSelectionResult = new WorkpaperSelectionResult(target, true);
            var document = AppState.TemplatesHouse.Worksheets.FirstOrDefault(t =>
                t.TemplateId == record.Template)
                ?? throw new Exception(
                    "This template is not currently available to you, if you have just opened this workpaper, wait a moment before trying again.");

            wbSelectionResult.TemplateDetailedWorkpaper = document;
            wbSelectionResult.WorkpaperRecord = record;
            wbSelectionResult.WorkpaperType = WorkpaperType.Worksheet;

            // This is taken before the UI call. With target at row 10, the record at row 11 is
            // deleted once HandleUiResponse returns true; nothing is deleted otherwise.
            var oldRow = target.Row + 1;

            if (await Utils.HandleUiResponse(wbSelectionResult))
            {
                var repo = new WorkpaperRecordRepository(index);
                await repo.Delete(oldRow, true, false);
            }
        }
    }
}
