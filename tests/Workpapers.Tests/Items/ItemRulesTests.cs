/*
 * Checks three item rules against a fresh copy of the fixture workbook, opened in Excel through
 * interop, with no server involved. xUnit makes a new instance for each test, so the field
 * initializers and the constructor give every test its own temp file and Excel process, and
 * Dispose ends both. The tests drive the item form's and the item list's view models directly, or
 * call the item count update on the service, and then read the results back from the view models
 * or from worksheet cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Views.WorkpaperItem;
using Workpapers.Next.Views.WorkpaperItems;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using Window = System.Windows.Window;

namespace Workpapers.Tests.Items
{
    /// <summary>
    /// The rules the item jobs rest on: the item form's required fields, which items a status
    /// change reaches, and the item count rows. Workbook only: no server.
    /// </summary>
    [Collection("Items")]
    public class ItemRulesTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the file exists and Excel has
        /// started by the time the workbook is opened.
        /// </summary>
        private readonly string _path = ItemsFixture.CreateWorkpaper(Guid.NewGuid());
        private readonly Excel.Application _excel = new Excel.Application();
        private readonly Excel.Workbook _workbook;

        public ItemRulesTests()
        {
            _workbook = _excel.Workbooks.Open(_path);
        }

        public void Dispose()
        {
            // Quit comes before the delete because Excel keeps a workbook file locked while it is
            // open.
            _excel.Quit();
            File.Delete(_path);
        }

        [Theory]
        [InlineData(null, WorkpaperItemType.Comment, "Title")]
        [InlineData("", WorkpaperItemType.ReviewPoint, "Title")]
        [InlineData("Fees", WorkpaperItemType.Unspecified, "ItemType")]
        public void Item_form_requires_a_title_and_a_type(string title, WorkpaperItemType type, string field)
        {
            // A sheet id no visible sheet has, as Manage Items passes for a workpaper not in this file.
            var viewModel = new WorkpaperItemViewModel(new Window(), _workbook, "sheet") { Title = title, ItemType = type };
            // Even with an unmatched sheet id, the form still gets the sheet name asserted here
            // rather than failing.
            Assert.Equal("Current Item (Index)", viewModel.SheetName.Name);

            Assert.True(viewModel.TestErrors());
            // Each case breaks exactly one field, so both the per-field list and the whole-form
            // list (asked for with null) hold the single required message. For example, a null
            // title with type Comment fails only on Title.
            Assert.Equal(new[] { "This field is required." }, viewModel.GetErrors(field).Cast<string>());
            Assert.Equal(new[] { "This field is required." }, viewModel.GetErrors(null).Cast<string>());

            // Once both fields have values, the same view model reports no errors.
            viewModel.Title = "Fees";
            viewModel.ItemType = WorkpaperItemType.ClientQuery;
            Assert.False(viewModel.TestErrors());
        }

        // A status change reaches the selected items the filters show, and no others.
        [Fact]
        public void Status_change_reaches_only_selected_items_the_filters_show()
        {
            var partner = Guid.NewGuid();
            var viewModel = new WorkpaperItemsViewModel(new Window(), _workbook);
            viewModel.Items = new List<WorkpaperItemExpanded>
            {
                new WorkpaperItemExpanded { Title = "a", IsSelected = true, Status = WorkpaperItemStatus.Created, ItemType = WorkpaperItemType.ClientQuery },
                new WorkpaperItemExpanded { Title = "b", IsSelected = true, Status = WorkpaperItemStatus.Resolved, ItemType = WorkpaperItemType.ClientQuery },
                new WorkpaperItemExpanded { Title = "c", IsSelected = false, Status = WorkpaperItemStatus.Created, ItemType = WorkpaperItemType.ClientQuery },
                new WorkpaperItemExpanded { Title = "d", IsSelected = true, Status = WorkpaperItemStatus.Created, ItemType = WorkpaperItemType.MatterForPartner, AttentionOfId = partner }
            };

            // With no filter yet, a, b and d are selected and c is not, so the unselected item
            // never reaches SelectedItems.
            Assert.Equal("abd", Titles(viewModel));
            // The Created status filter drops b, which is Resolved, leaving a and d.
            viewModel.FilterStatus = WorkpaperItemStatus.Created;
            Assert.Equal("ad", Titles(viewModel));
            // Setting the user narrows the list to d, the only item whose AttentionOfId is
            // partner. Turning IsFilterUser off afterwards lifts that filter again, since the type
            // filter then finds a.
            viewModel.FilterUser = partner;
            Assert.Equal("d", Titles(viewModel));
            viewModel.IsFilterUser = false;
            viewModel.FilterType = WorkpaperItemType.ClientQuery;
            Assert.Equal("a", Titles(viewModel));
            // With a still shown and selected, setting the status is allowed.
            Assert.True(viewModel.SetStatusCommand.CanExecute("Resolved"));

            // A review point filter matches none of the four items, so neither command can run
            // with nothing selected and shown.
            viewModel.FilterType = WorkpaperItemType.ReviewPoint;
            Assert.False(viewModel.SetStatusCommand.CanExecute("Resolved"));
            Assert.False(viewModel.DraftEmailCommand.CanExecute(null));
        }

        // With no items left, the count rows of earlier items go.
        [Fact]
        public void Item_counts_clear_when_no_items_are_left()
        {
            var counts = (Excel.Worksheet)_workbook.Worksheets["HNSW_ItemsCount"];
            // One count row for s1 lands below the header, in row 2.
            WorkpaperItemService.UpdateItemCountList(_workbook, new List<WorkpaperItemCount> { new WorkpaperItemCount { SheetId = "s1", Unresolved = 1, Total = 1 } });
            Assert.Equal("s1", ((Excel.Range)counts.Cells[2, 1]).Value2);

            // An empty list clears the data rows but keeps the header row.
            WorkpaperItemService.UpdateItemCountList(_workbook, new List<WorkpaperItemCount>());

            Assert.Null(((Excel.Range)counts.Cells[2, 1]).Value2);
            Assert.Equal("SheetId", ((Excel.Range)counts.Cells[1, 1]).Value2);
        }

        /// <summary>
        /// Joining the titles in order gives a string like abd, which records both which items are
        /// selected and shown and their order.
        /// </summary>
        private static string Titles(WorkpaperItemsViewModel viewModel) => string.Concat(viewModel.SelectedItems().Select(i => i.Title));
    }
}
