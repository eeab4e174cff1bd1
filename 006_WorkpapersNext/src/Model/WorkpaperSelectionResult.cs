/*
 * Carries the choices made when placing a workpaper, such as the template, record, file name and
 * sheets, to the import, link and removal commands.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Workpapers;
using Application = Microsoft.Office.Interop.Excel.Application;
using Path = System.IO.Path;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Workpapers.Next.Model
{
    public class WorkpaperSelectionResult
    {
        /// <summary>
        /// TargetSheet is the worksheet that owns the target range. It is null when no target is
        /// given or when the range's parent is not a worksheet.
        /// </summary>
        public WorkpaperSelectionResult(Range target = null, bool keepTargetReference = false)
        {
            Target = target;
            TargetSheet = target?.Parent as Worksheet;
            KeepTargetReference = keepTargetReference;
        }
        
        /// <summary>
        /// Releases the sheet's COM reference. Unless keepTargetReference was set, it also releases
        /// the target range.
        /// </summary>
        ~WorkpaperSelectionResult()
        {
            if (Target != null && !KeepTargetReference && Marshal.IsComObject(Target)) Marshal.ReleaseComObject(Target);
            if (TargetSheet != null && Marshal.IsComObject(TargetSheet)) Marshal.ReleaseComObject(TargetSheet);
        }

        internal WorkpaperTemplateDetailed TemplateDetailedWorkpaper { get; set; }
        internal string FileName { get; set; }
        internal WorkpaperType WorkpaperType { get; set; }
        internal List<string> SheetsToImport { get; set; }
        internal List<string> VisibleSheets { get; set; }
        internal int SheetIndexToImport { get; set; }
        internal PanelType PanelType { get; set; }
        /// <summary>
        /// Reads through WorkpaperRecord, so it throws NullReferenceException while that is unset.
        /// </summary>
        internal string Section => WorkpaperRecord.Section;
        internal string TemplateId { get; set; }
        internal Range Target { get; }
        private bool KeepTargetReference { get; }
        internal Worksheet TargetSheet { get; }
        internal WorkpaperRecord WorkpaperRecord { get; set; }
        /// <summary>
        /// Firm when the workpaper goes into the firm's work-in-progress workbook instead of the
        /// target's.
        /// </summary>
        internal WorkbookType WorkbookType { get; set; }
        internal string Links { get; set; }
        internal string Title { get; set; }
        internal WorkpaperType Type { get; set; }
    }
}
