using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.Model;

namespace Workpapers.Next.Views
{
    /// <summary>
    /// First panel of adding a workpaper: the kind of workpaper chosen is set on the selection and
    /// handed to Utils.HandleUiResponse, which opens the next panel or inserts it.
    /// </summary>
    internal partial class AddWorkpaperChoice : IWorkpaperResultUi
    {
        /// <summary>
        /// Set by the task pane before the panel is used.
        /// </summary>
        public WorkpaperSelectionResult SelectionResult { get; set; }

        public AddWorkpaperChoice()
        {
            InitializeComponent();
        }

        private async void Choose(WorkpaperType type)
        {
            SelectionResult.WorkpaperType = type;
            await Utils.HandleUiResponse(SelectionResult);
        }

        private void Worksheet_Click(object sender, RoutedEventArgs e) => Choose(WorkpaperType.Worksheet);

        private void ExistingSheet_Click(object sender, RoutedEventArgs e) => Choose(WorkpaperType.LinkSheet);

        private void Hyperlink_Click(object sender, RoutedEventArgs e) => Choose(WorkpaperType.Link);

        private void Comment_Click(object sender, RoutedEventArgs e) => Choose(WorkpaperType.Comment);

        private void Cancel_Click(object sender, RoutedEventArgs e) => Choose(WorkpaperType.SelectionCancelled);

        /// <summary>
        /// A smart link needs its link text first, which the Smart Link panel asks for.
        /// </summary>
        private void SmartLink_Click(object sender, RoutedEventArgs e)
        {
            SelectionResult.WorkpaperType = WorkpaperType.SmartLink;
            Utils.GetMainPane()?.ShowPanel(PanelType.SmartLink, SelectionResult);
        }

        /// <summary>
        /// Asks for the workbook, lists its sheets and names the workpaper after the file; with
        /// several sheets HandleUiResponse lets the user pick one.
        /// </summary>
        private void ExternalSheet_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "Excel workbooks|*.xlsx;*.xlsm;*.xls|All files|*.*" };
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            try
            {
                var sheets = ReadSheetNames(dialog.FileName);
                var title = Path.GetFileNameWithoutExtension(dialog.FileName);

                SelectionResult.FileName = dialog.FileName;
                SelectionResult.SheetsToImport = sheets.Select(s => s.Name).ToList();
                SelectionResult.VisibleSheets = sheets.Where(s => s.Visible).Select(s => s.Name).ToList();
                SelectionResult.SheetIndexToImport = 0;
                SelectionResult.TemplateDetailedWorkpaper = new WorkpaperTemplateDetailed { Title = title, ShortName = title };
                Choose(WorkpaperType.ExternalSheet);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error reading the sheets of {FileName}", dialog.FileName);
                ex.Show();
            }
        }

        private static List<SheetName> ReadSheetNames(string path)
        {
            var workbook = WorkbookUtils.OpenWorkbook(AddinModule.CurrentInstance.ExcelApp, path, out var alreadyOpen, true);
            try
            {
                return SheetUtils.GetSheetNames(workbook, true).ToList();
            }
            finally
            {
                // A workbook the user already had open stays open.
                if (alreadyOpen)
                {
                    ComHelper.ReleaseCom(ref workbook, "workbook", false);
                }
                else
                {
                    WorkbookUtils.CloseWorkbook(ref workbook);
                }
            }
        }
    }
}
