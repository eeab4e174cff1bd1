/*
 * Worksheet picker that binds to itself and lists the workbook's sheet names. Each selection
 * writes a 1-based sheet index and a template named after the sheet into SelectionResult, then
 * hands that result to Utils.HandleUiResponse. Cancel marks the result as cancelled and hands it
 * on the same way. SelectionResult has no default, so the caller must assign it before the user
 * interacts.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Workpapers.Next.Common;
using Workpapers.Next.Model;

namespace Workpapers.Next.Views
{
    internal partial class SelectWorksheet : IWorkpaperResultUi
    {
        public WorkpaperSelectionResult SelectionResult { get; set; }

        public List<string> WorksheetNames { get; }

        public List<string> VisibleWorksheetNames { get; }

        public string SelectedSheet { get; set; }

        public SelectWorksheet(List<string> worksheetNames, List<string> visibleWorksheetNames)
        {
            WorksheetNames = worksheetNames;
            VisibleWorksheetNames = visibleWorksheetNames;
            DataContext = this;

            InitializeComponent();
        }

        private async void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty or blank selection resets the index to 0 and clears the template, and
            // returns without calling the response handler.
            if (string.IsNullOrWhiteSpace(SelectedSheet))
            {
                SelectionResult.SheetIndexToImport = 0;
                SelectionResult.TemplateDetailedWorkpaper = null;
                return;
            }
            
            // The position is converted to 1-based. For example, with names ["A","B"], picking "B"
            // gives 2. A name missing from WorksheetNames gives IndexOf -1, which becomes 0.
            SelectionResult.SheetIndexToImport = WorksheetNames.IndexOf(SelectedSheet) + 1;

            SelectionResult.TemplateDetailedWorkpaper = new WorkpaperTemplateDetailed
            {
                Title = SelectedSheet,
                ShortName = SelectedSheet
            };
            
            await Utils.HandleUiResponse(SelectionResult);
        }

        // Cancel
        private async void Cancel_Click(object sender, RoutedEventArgs e)
        {
            SelectionResult.WorkpaperType = WorkpaperType.SelectionCancelled;
            await Utils.HandleUiResponse(SelectionResult);
        }
    }
}
