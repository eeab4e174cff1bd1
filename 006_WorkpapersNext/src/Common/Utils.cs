using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities;
using Workpapers.Next.Utilities.Inserters;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Workpapers.Next.Common
{
    /// <summary>
    /// Helpers shared by the ribbon, the sheet events and the task-pane panels: the add-workpaper
    /// flow, index links, status updates and the signed-in user's name.
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// The task pane of the active Excel window; null until Add-in Express has created it.
        /// </summary>
        internal static MainItemPane GetMainPane()
        {
            return AddinModule.CurrentInstance.GetMainItemPane();
        }

        /// <summary>
        /// Opens a page in the system browser. Mono cannot start a URL itself, so off Windows the
        /// URL is handed to xdg-open, as the sign-in does.
        /// </summary>
        internal static void OpenInBrowser(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url));
            }
            catch (System.ComponentModel.Win32Exception) when (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                Process.Start("xdg-open", url);
            }
        }

        /// <summary>
        /// The file version of the assembly, followed by its product version when that differs,
        /// e.g. "5.4.12.0 (5.4.12-beta)".
        /// </summary>
        internal static string GetAllFileVersionInfo(string path)
        {
            var info = FileVersionInfo.GetVersionInfo(path);
            return string.IsNullOrEmpty(info.ProductVersion) || info.ProductVersion == info.FileVersion
                ? info.FileVersion
                : $"{info.FileVersion} ({info.ProductVersion})";
        }

        /// <summary>
        /// The name the status log records against a change: the signed-in user, else the Windows
        /// user.
        /// </summary>
        internal static string Username()
        {
            var user = AppState.LicensingService.LoggedIn ? AppState.LicensingService.UserDisplay : null;
            return string.IsNullOrWhiteSpace(user) ? Environment.UserName : user;
        }

        /// <summary>
        /// The next free number in the section, e.g. 3 when the index holds links A1 and A2 for
        /// section "A".
        /// </summary>
        internal static int GenerateNewSectionNumber(Worksheet index, string section)
        {
            var columns = index.GetColumnInfo();
            var linksColumn = columns.GetColumnInt("Links");
            if (!linksColumn.HasValue || string.IsNullOrEmpty(section))
            {
                return 1;
            }

            Range used = null;
            Range links = null;
            try
            {
                used = index.UsedRange;
                var lastRow = used.Row + used.Rows.Count - 1;
                if (lastRow < 2)
                {
                    return 1;
                }

                links = index.Range[index.Cells[2, linksColumn.Value], index.Cells[lastRow, linksColumn.Value]];
                var values = links.Value2;
                var texts = values is object[,] array
                    ? array.Cast<object>().Select(v => v?.ToString())
                    : new[] { values?.ToString() };

                var pattern = new Regex("^" + Regex.Escape(section) + @"(\d+)");
                var numbers = texts
                    .Where(t => t != null)
                    .Select(t => pattern.Match(t.Trim()))
                    .Where(m => m.Success)
                    .Select(m => int.Parse(m.Groups[1].Value))
                    .ToList();

                return numbers.Any() ? numbers.Max() + 1 : 1;
            }
            finally
            {
                ComHelper.ReleaseCom(ref links, "links", false);
                ComHelper.ReleaseCom(ref used, "used", false);
            }
        }

        /// <summary>
        /// The Links text for a new workpaper in the section, e.g. "A3".
        /// </summary>
        internal static string GetLinksText(this Worksheet index, string section)
        {
            return section + GenerateNewSectionNumber(index, section);
        }

        /// <summary>
        /// Points the imported sheet's GL account and sub account names (Tm_Account, Tm_Sub) at
        /// the "GL Code" and "Sub Acc" cells of its index row, so an edit in the index shows on the
        /// sheet.
        /// </summary>
        internal static void AddGLReferences(Worksheet index, Worksheet worksheet, int indexRow)
        {
            var columns = index.GetColumnInfo();
            var glColumn = columns.GetColumnInt("GL Code");
            var subColumn = columns.GetColumnInt("Sub Acc");

            if (glColumn.HasValue && worksheet.GetNamedRange("Tm_Account") is Range account)
            {
                ComHelper.ReleaseCom(ref account, "account", false);
                worksheet.UpdateRange("Tm_Account", $"='{index.Name}'!{glColumn.ConvertToLetter(true)}${indexRow}", UpdateValueType.Formula);
            }

            if (subColumn.HasValue && worksheet.GetNamedRange("Tm_Sub") is Range sub)
            {
                ComHelper.ReleaseCom(ref sub, "sub", false);
                worksheet.UpdateRange("Tm_Sub", $"='{index.Name}'!{subColumn.ConvertToLetter(true)}${indexRow}", UpdateValueType.Formula);
            }
        }

        /// <summary>
        /// Starts adding a workpaper at the index row of the target: the task pane offers the kinds
        /// of workpaper to add.
        /// </summary>
        internal static void AddWorkpaperUIStart(Range target)
        {
            var index = target.Parent as Worksheet;
            var record = new WorkpaperRecordRepository(index).ReadFromRow(target.Row);

            var selectionResult = new WorkpaperSelectionResult(target, true)
            {
                WorkpaperRecord = record,
                PanelType = PanelType.FirstChoice
            };

            GetMainPane()?.ShowPanel(PanelType.FirstChoice, selectionResult);
        }

        /// <summary>
        /// Takes what a panel hands back: a choice that still needs detail opens the next panel;
        /// a complete choice is inserted into the index. Returns true when a workpaper was inserted.
        /// </summary>
        internal static async Task<bool> HandleUiResponse(WorkpaperSelectionResult selectionResult)
        {
            var pane = GetMainPane();
            WorkpaperRecordInserter inserter = null;

            switch (selectionResult.WorkpaperType)
            {
                case WorkpaperType.SelectionCancelled:
                    pane?.HidePanel();
                    return false;
                case WorkpaperType.Worksheet:
                case WorkpaperType.UndownloadedTemplate:
                    if (selectionResult.TemplateDetailedWorkpaper == null)
                    {
                        pane?.ShowPanel(PanelType.Worksheet, selectionResult);
                        return false;
                    }

                    selectionResult.WorkpaperType = WorkpaperType.Worksheet;
                    inserter = new WorkpaperTemplateInserter();
                    break;
                case WorkpaperType.LinkSheet:
                    if (selectionResult.TemplateDetailedWorkpaper == null)
                    {
                        pane?.ShowPanel(PanelType.InternalSheet, selectionResult);
                        return false;
                    }

                    inserter = new LinkToExistingSheetInserter();
                    break;
                case WorkpaperType.ExternalSheet:
                    if (string.IsNullOrEmpty(selectionResult.FileName))
                    {
                        return false;
                    }

                    if (selectionResult.SheetsToImport?.Count > 1 && selectionResult.SheetIndexToImport == 0)
                    {
                        pane?.ShowPanel(PanelType.MultipleSheet, selectionResult);
                        return false;
                    }

                    inserter = new LinkToExternalSheetInserter();
                    break;
                case WorkpaperType.SmartLink:
                    inserter = new SmartLinkInserter();
                    break;
                case WorkpaperType.Link:
                    inserter = new HyperlinkInserter();
                    break;
                case WorkpaperType.Comment:
                    inserter = new CommentInserter();
                    break;
                case WorkpaperType.Duplicate:
                    MessageBox.Show("This workpaper is already in the index.");
                    return false;
            }

            if (inserter == null)
            {
                return false;
            }

            pane?.HidePanel();

            try
            {
                AppState.EnsureSynchronisationContextExists();
                await inserter.Execute(selectionResult);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error adding workpaper {WorkpaperType}", selectionResult.WorkpaperType);
                MessageBox.Show("Sorry, the workpaper could not be added. " + ex.GetBestMessage());
                return false;
            }
            finally
            {
                AppState.ClearStatusBar();
            }
        }

        /// <summary>
        /// A status chosen in the index: the record's sheet shows it in Tm_Status, and the change
        /// is logged. Nothing happens when the record already holds that status on both sides.
        /// </summary>
        internal static Task UpdateStatus(this WorkpaperRecord record, WorkpaperRecordRepository repo, string status)
        {
            Worksheet sheet = null;
            try
            {
                sheet = repo.GetRelatedWorksheet(record);
                if (sheet != null && sheet.GetRangeValue("Tm_Status") != status)
                {
                    sheet.UpdateRange("Tm_Status", status);
                }

                record.Status = status;
                LogStatus(repo, record, status);
                repo.Update(record);
            }
            finally
            {
                ComHelper.ReleaseCom(ref sheet, "sheet", false);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// A status chosen on a workpaper sheet: its index row takes it, with who changed it and
        /// when, and the change is logged.
        /// </summary>
        internal static Task UpdateStatus(Worksheet sheet, string status)
        {
            var workbook = sheet.Parent as Workbook;
            using (var repo = new WorkpaperRecordRepository(workbook))
            {
                if (repo.GetWorksheet() == null)
                {
                    return Task.CompletedTask;
                }

                var sheetId = SheetUtils.GetSheetId(sheet);
                var record = repo.ReadAll().FirstOrDefault(r => r.Ref == sheetId);
                if (record == null || record.Status == status)
                {
                    return Task.CompletedTask;
                }

                record.Status = status;
                LogStatus(repo, record, status);
                repo.Update(record);
            }

            return Task.CompletedTask;
        }

        private static void LogStatus(WorkpaperRecordRepository repo, WorkpaperRecord record, string status)
        {
            var username = Username();
            record.StatusUpdatedBy = username;
            record.StatusChangeDate = DateTime.Now.ToString("d/MM/yyyy");
            new StatusLogRepository(repo.GetWorkbook()).Create(StatusLog.CreateStatusUpdateLog(record, status, username), true);
        }
    }
}
