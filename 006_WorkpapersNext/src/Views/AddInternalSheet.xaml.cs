using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.Model;

namespace Workpapers.Next.Views
{
    /// <summary>
    /// Lists the sheets of the active workbook; the one chosen is indexed as an existing sheet
    /// through Utils.HandleUiResponse, which finds it by the template title.
    /// </summary>
    internal partial class AddInternalSheet : IWorkpaperResultUi, INotifyPropertyChanged
    {
        private List<string> _sheetNames = new List<string>();

        public WorkpaperSelectionResult SelectionResult { get; set; }

        public List<string> SheetNames
        {
            get => _sheetNames;
            private set
            {
                _sheetNames = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SheetNames)));
            }
        }

        public string SelectedSheet { get; set; }

        public AddInternalSheet()
        {
            DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Fills the list from the active workbook; hidden sheets, such as the add-in's own, are
        /// only listed when asked for.
        /// </summary>
        public void SetList(bool includeHidden)
        {
            var workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
            try
            {
                SheetNames = SheetUtils.GetSheetNames(workbook, true)
                    .Where(s => includeHidden || s.Visible)
                    .Select(s => s.Name)
                    .ToList();
            }
            finally
            {
                ComHelper.ReleaseCom(ref workbook, "workbook", false);
            }
        }

        private async void Add_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(SelectedSheet))
            {
                return;
            }

            SelectionResult.WorkpaperType = WorkpaperType.LinkSheet;
            SelectionResult.TemplateDetailedWorkpaper = new WorkpaperTemplateDetailed { Title = SelectedSheet, ShortName = SelectedSheet };
            await Utils.HandleUiResponse(SelectionResult);
        }

        private async void Cancel_Click(object sender, RoutedEventArgs e)
        {
            SelectionResult.WorkpaperType = WorkpaperType.SelectionCancelled;
            await Utils.HandleUiResponse(SelectionResult);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
