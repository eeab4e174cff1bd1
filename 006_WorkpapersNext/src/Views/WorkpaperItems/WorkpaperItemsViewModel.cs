/*
 * Holds the state behind the workpaper items window: the Excel workbook or sheet, the loaded
 * items, the users list and three optional filters on type, status and assignee. Initialise fills
 * the sheet names and commands, and LoadData later fetches the users and items. It then maps each
 * item to its sheet name and wraps the list in a CollectionViewSource. That source runs
 * SearchFilter, and each filter setter refreshes its view. SelectedItems applies the same filters,
 * so commands act only on checked items that are still shown. OnClose releases the workbook
 * reference only when it was taken from a worksheet's Parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Users;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Base;
using Workpapers.Next.Views.WorkpaperItems.Commands;
using Window = System.Windows.Window;

namespace Workpapers.Next.Views.WorkpaperItems
{
    public class WorkpaperItemsViewModel : ViewModelBase
    {
        public Window Window;

        public Guid? WorkbookId;
        public Workbook Workbook;
        public Worksheet Worksheet;
        public string SheetId;
        /// <summary>
        /// This is set only by the worksheet constructor, whose Workbook comes from the sheet's
        /// Parent; OnClose uses it to decide whether to release that COM reference.
        /// </summary>
        private bool ReleaseWorkbook = false;

        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

        private bool _isFilterUser = false;
        public bool IsFilterUser
        {
            get => _isFilterUser;
            set
            {
                // Clearing the flag resets FilterUser to Guid.Empty rather than null. Both
                // SearchFilter and SelectedItems treat either value as "no user filter".
                if (!value)
                    FilterUser = default(Guid);
                _isFilterUser = value;
                OnPropertyChanged();
            }
        }

        private Guid? _filterUser;
        public Guid? FilterUser
        {
            get => _filterUser;
            set
            {
                _filterUser = value;
                OnPropertyChanged();
                // Initialise sets FilterUser before LoadData creates the collection view, so the
                // refresh has to be skipped at that point.
                if (WorkpaperItemsCvs != null) // still to be assigned
                {
                    WorkpaperItemsCvs.View.Refresh();
                }
            }
        }

        private bool _isFilterType = false;
        public bool IsFilterType
        {
            get => _isFilterType;
            set
            {
                if (!value)
                    FilterType = null;
                _isFilterType = value;
                OnPropertyChanged();
            }
        }

        private WorkpaperItemType? _filterType;
        public WorkpaperItemType? FilterType
        {
            get => _filterType;
            set
            {
                _filterType = value;
                OnPropertyChanged();
                if (WorkpaperItemsCvs != null) // still to be assigned
                {
                    WorkpaperItemsCvs.View.Refresh();
                }
            }
        }

        private bool _isFilterStatus = false;
        public bool IsFilterStatus
        {
            get => _isFilterStatus;
            set
            {
                if (!value)
                    FilterStatus = null;
                _isFilterStatus = value;
                OnPropertyChanged();
            }
        }

        private WorkpaperItemStatus? _filterStatus;
        public WorkpaperItemStatus? FilterStatus
        {
            get => _filterStatus;
            set
            {
                _filterStatus = value;
                OnPropertyChanged();
                if (WorkpaperItemsCvs != null) // still to be assigned
                {
                    WorkpaperItemsCvs.View.Refresh();
                }
            }
        }

        public bool SelectAll
        {
            // Null Items gives false. An empty Items gives true, because All holds for an empty
            // sequence.
            get => Items?.All(i => i.IsSelected) == true;
            set
            {
                if (Items != null)
                {
                    // The assigned value is ignored and the setter toggles instead. If any item is
                    // unchecked, all become checked; if all are checked, all are cleared. For
                    // example, with 2 of 3 items checked, select is true and all 3 end up checked.
                    var select = !Items.All(i => i.IsSelected);
                    foreach (var item in Items)
                    {
                        item.IsSelected = select;
                    }
                }
                OnPropertyChanged();
            }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged();
                // HasError is derived from ErrorMessage, so its change must be raised here for
                // bindings to update.
                OnPropertyChanged(nameof(HasError));
            }
        }

        private WorkpaperItemDto _selectedItem;
        public WorkpaperItemDto SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged();
            }
        }

        public IEnumerable<WorkpaperItemExpanded> Items { get; set; }

        private CollectionViewSource _workpaperItemsCvs;
        public CollectionViewSource WorkpaperItemsCvs
        {
            get => _workpaperItemsCvs;
            set
            {
                _workpaperItemsCvs = value;
                OnPropertyChanged();
            }
        }

        private IEnumerable<UserV2Dto> _users;
        public IEnumerable<UserV2Dto> Users
        {
            get => _users;
            set
            {
                _users = value;
                OnPropertyChanged();
            }
        }

        private List<WorkpaperItemStatusDto> _statuses;
        public List<WorkpaperItemStatusDto> WorkpaperItemStatuses
        {
            get => _statuses;
            set
            {
                _statuses = value;
                OnPropertyChanged("Statuses");
            }
        }

        public IEnumerable<SheetName> SheetNames { get; set; }

        public OkCommand OkCommand { get; set; }
        public AddItemCommand AddItemCommand { get; set; }
        public EditItemCommand EditItemCommand { get; set; }
        public DeleteItemCommand DeleteItemCommand { get; set; }
        public GoToItemCommand GoToItemCommand { get; set; }
        public SetStatusCommand SetStatusCommand { get; set; }
        public DraftQueryCommand DraftQueryCommand { get; set; }
        public DraftEmailCommand DraftEmailCommand { get; set; }
        public PrintItemsCommand PrintItemsCommand { get; set; }
        
        public WorkpaperItemsViewModel(Window window, Workbook workbook, string sheetId = null)
        {
            // A null workbook throws here, before any state is set.
            Workbook = workbook ?? throw new ArgumentException("Must supply a workbook to view workpaper items.");
            SheetId = sheetId;
            Initialise(window);
        }

        public WorkpaperItemsViewModel(Window window, Worksheet sheet)
        {
            Worksheet = sheet ?? throw new ArgumentException("Must supply a worksheet to view workpaper items.");
            SheetId = SheetUtils.GetSheetId(sheet);
            // The Parent cast can yield null if the parent is not a Workbook. GetSheetNames in
            // Initialise then receives that value.
            Workbook = sheet.Parent as Workbook;
            ReleaseWorkbook = true;
            Initialise(window);
        }

        private void Initialise(Window window)
        {
            Window = window;

            FilterUser = default(Guid);

            // The sheet names must be loaded before LoadData, which looks up each item's SheetName
            // in this list.
            SheetNames = SheetUtils.GetSheetNames(Workbook, false);
            WorkpaperItemStatuses = WorkpaperItemStatusUtility.GetStatusList();
            OkCommand = new OkCommand(this);
            AddItemCommand = new AddItemCommand(this);
            EditItemCommand = new EditItemCommand(this);
            DeleteItemCommand = new DeleteItemCommand(this);
            GoToItemCommand = new GoToItemCommand(this);
            SetStatusCommand = new SetStatusCommand(this);
            DraftQueryCommand = new DraftQueryCommand(this);
            DraftEmailCommand = new DraftEmailCommand(this);
            PrintItemsCommand = new PrintItemsCommand(this);
        }

        public async Task LoadData()
        {
            IsLoading = true;
            try
            {
                // A null id means the workbook has no workpaper id; the item list below is then
                // empty, but users are still fetched.
                WorkbookId = WorkpaperService.GetWorkpaperId(Workbook);

                var userService = new ApiService();
                var users  = await userService.GetHttpResponseAsync<List<UserV2Dto>>($"api/users");
                Users = users ;

                var items = WorkbookId != null
                    ? await new WorkpaperItemService().GetWorkpaperItemsForWorkbook(WorkbookId.Value, SheetId, false)
                    : new List<WorkpaperItemExpanded>();
                items.ForEach(i =>
                {
                    // Items are matched to sheets by Id. An item whose SheetId matches no sheet
                    // gets a null SheetName.
                    i.SheetName = SheetNames.FirstOrDefault(s => s.Id == i.SheetId);
                });
                Items = items;

                // The view source and its Filter handler are created only on the first load. Later
                // loads just swap Source, so SearchFilter is never attached twice.
                if (WorkpaperItemsCvs == null)
                {
                    WorkpaperItemsCvs = new CollectionViewSource { Source = items };
                    WorkpaperItemsCvs.Filter += SearchFilter;
                }
                else
                {
                    WorkpaperItemsCvs.Source = items;
                }
                WorkpaperItemsCvs.View.Refresh();
            }
            catch (Exception e)
            {
                // Any failure in the fetches or mapping is shown through ErrorMessage instead of
                // being thrown to the async void Loaded handler. Items and the view keep whatever
                // they held before.
                ErrorMessage = e.Message;
            }
            finally
            {
                // The finally block clears the loading flag on both success and failure.
                IsLoading = false;
            }
        }

        public List<WorkpaperItemExpanded> SelectedItems()
        {
            // These criteria mirror SearchFilter, so a checked item hidden by a filter is
            // excluded. For example, with FilterType set, a checked item of another type is left
            // out. Returns null when Items has not been loaded.
            return Items?.Where(i => i.IsSelected && (FilterType == null || i.ItemType == FilterType) && (FilterStatus == null || i.Status == FilterStatus) && (FilterUser == null || FilterUser == default(Guid) || i.AttentionOfId == FilterUser)).ToList();
        }

        private void SearchFilter(object sender, FilterEventArgs e)
        {
            // Items that are not WorkpaperItemDto leave Accepted unchanged.
            if (!(e.Item is WorkpaperItemDto dto)) return;
            e.Accepted = true;
            // The filters run in turn, and each later test runs only while the item is still
            // accepted. Every filter that is set must match.
            if (FilterType != null)
                e.Accepted = FilterType == dto.ItemType;
            if (e.Accepted && FilterStatus != null)
                e.Accepted = FilterStatus == dto.Status;
            // A Guid.Empty user filter, as set by Initialise and by clearing IsFilterUser, means
            // the assignee is not checked.
            if (e.Accepted && FilterUser != null && FilterUser != default(Guid))
                e.Accepted = FilterUser == dto.AttentionOfId;
        }

        public void OnClose()
        {
            // Only the workbook obtained through the worksheet's Parent is released here. A
            // workbook passed in directly is left for the caller to manage.
            if (ReleaseWorkbook)
                ComHelper.ReleaseCom(ref Workbook);
        }
    }
}
