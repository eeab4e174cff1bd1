/*
 * Holds the state of the dialog that adds or edits one workpaper item attached to an Excel
 * workbook, sheet or cell. One constructor loads an existing item; the others start a new Comment
 * with status Created, and all of them finish in Initialise, which builds the sheet list and the
 * commands. LoadData fills the user list and message history; Save validates, logs in, links a new
 * item's cell through a defined name and hyperlink, then sends the item to the service. OnClose
 * releases the COM objects this view model owns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Office.Interop.Excel;
using Serilog;
using System.Threading.Tasks;
using System.Text;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Users;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Base;
using Workpapers.Next.Views.WorkpaperItem.Commands;
using Name = Microsoft.Office.Interop.Excel.Name;
using Window = System.Windows.Window;

namespace Workpapers.Next.Views.WorkpaperItem;

public class WorkpaperItemViewModel : ViewModelBase
{
    /// <summary>
    /// Target cell of an item started from a range; only then does CreateRangeReference link a
    /// cell, and OnClose releases it.
    /// </summary>
    private Range? _cell;

    /// <summary>
    /// An item counts as new until Save copies a non-empty Id back from the saved DTO.
    /// </summary>
    public bool IsAdd => Id.Equals(Guid.Empty);

    public Guid Id { get; private set; }

    public Guid? WorkpaperId { get; private set; }

    /// <summary>
    /// Owning dialog; the commands set its DialogResult and close it.
    /// </summary>
    public Window Window;

    private string _errorMessage;

    public string? ErrorMessage
    {
        get => _errorMessage;
        set
        {
            _errorMessage = value;
            OnPropertyChanged(nameof(ErrorMessage));
        }
    }

    private bool _isLoading;

    public bool IsLoading
    {
        get => _isLoading;
        set
        {
            _isLoading = value;
            OnPropertyChanged(nameof(IsLoading));
        }
    }

    private WorkpaperItemType _itemType;

    public WorkpaperItemType ItemType
    {
        get => _itemType;

        // A new type first looks up the default attention-of user from the workbook, so Workbook
        // must already be assigned; the edit constructor writes _itemType directly and skips this
        // lookup and the validation.
        set
        {
            if (_itemType != value)
            {
                _itemType = value;
                GetDefaultAttentionOfId(value);
                OnPropertyChanged(nameof(ItemType));

                CheckItemType(value);
            }
        }
    }

    private string _title;

    public string? Title
    {
        get => _title;
        // Every assignment revalidates the title, but unlike ItemType no change notification is
        // raised.
        set
        {
            _title = value;
            CheckTitle(value);
        }
    }

    /// <summary>
    /// Clears the shown error and reruns both checks; a true result means the item is invalid,
    /// which stops Save.
    /// </summary>
    public bool TestErrors()
    {
        ErrorMessage = null;
        CheckTitle(Title);
        CheckItemType(ItemType);

        return HasErrors;
    }

    public void CheckTitle(string value)
    {
        // A null or empty title registers the required-field error under Title; any other value
        // removes it.
        if (string.IsNullOrEmpty(value))
        {
            AddError(nameof(Title), ErrorStrRequired);
        }
        else
        {
            RemoveError(nameof(Title), ErrorStrRequired);
        }
    }

    public void CheckItemType(WorkpaperItemType value)
    {
        // Unspecified is the only type treated as missing.
        if (value == WorkpaperItemType.Unspecified)
        {
            AddError(nameof(ItemType), ErrorStrRequired);
        }
        else
        {
            RemoveError(nameof(ItemType), ErrorStrRequired);
        }
    }

    private SheetName _sheetName;

    public SheetName SheetName
    {
        get => _sheetName;

        set
        {
            _sheetName = value;
            SheetId = value.Id;
        }
    }

    public bool HasRange => _cell != null;

    private string SheetId { get; set; }

    /// <summary>
    /// Name of the defined name linking the item to its cell; null for sheet-level items and filled
    /// in by CreateRangeReference.
    /// </summary>
    private string Range { get; set; }

    public string Description { get; set; }

    private Guid AuthorId { get; set; }

    private Guid ConversationId { get; set; }

    private Guid? _attentionOfId;

    public Guid? AttentionOfId
    {
        get => _attentionOfId;
        set
        {
            if (_attentionOfId != value)
            {
                // Guid.Empty, the Id of the blank user entry, is stored as null, so picking that
                // entry clears the attention-of user.
                _attentionOfId = (value == Guid.Empty) ? null : value;
                OnPropertyChanged(nameof(AttentionOfId));
            }
        }
    }

    public WorkpaperItemStatus Status { get; set; }

    public List<WorkpaperItemStatusDto> WorkpaperItemStatuses { get; set; }

    private IEnumerable<MessageDto>? _messages;

    public IEnumerable<MessageDto>? Messages
    {
        get => _messages;
        set
        {
            _messages = value;
            OnPropertyChanged(nameof(Messages));
        }
    }

    private string _newMessage;

    public string? NewMessage
    {
        get => _newMessage;
        set
        {
            _newMessage = value;
            OnPropertyChanged(nameof(NewMessage));
        }
    }

    public IEnumerable<SheetName> SheetNames { get; set; }

    private bool _showAttentionOf;

    public bool ShowAttentionOf
    {
        get => _showAttentionOf;
        set
        {
            _showAttentionOf = value;
            OnPropertyChanged(nameof(ShowAttentionOf));
        }
    }

    private IEnumerable<UserV2Dto>? _users;

    public IEnumerable<UserV2Dto>? Users
    {
        get => _users;
        set
        {
            _users = value;
            OnPropertyChanged(nameof(Users));
        }
    }

    public OkCommand OkCommand { get; set; }

    public CancelCommand CancelCommand { get; set; }

    public PostMessageCommand PostMessageCommand { get; set; }

    public Workbook Workbook { get; set; }

    /// <summary>
    /// True when Workbook came from a COM Parent property here and must be released in OnClose; a
    /// workbook passed in by the caller is left alone.
    /// </summary>
    private bool ReleaseWorkbook { get; set; }

    /// <summary>
    /// Edit constructor: writes _itemType and _attentionOfId through their fields so an opened item
    /// keeps its saved attention-of user instead of the workbook default.
    /// </summary>
    public WorkpaperItemViewModel(Window window, WorkpaperItemExpanded item, Workbook workbook)
    {
        // Update
        Id = item.Id;
        WorkpaperId = item.WorkpaperId;
        _itemType = item.ItemType;
        SheetId = item.SheetId;
        Range = item.Range;
        Title = item.Title;
        Description = item.Description;
        AuthorId = item.AuthorId;
        _attentionOfId = item.AttentionOfId;
        Status = item.Status;
        ConversationId = item.ConversationId;
        Workbook = workbook;

        Initialise(window, workbook);
    }

    public WorkpaperItemViewModel(Window window, Microsoft.Office.Interop.Excel.Range range)
    {
        // If the range's parent is not a worksheet, Workbook stays null and no cell is kept.
        var ws = range.Parent as Microsoft.Office.Interop.Excel.Worksheet;
        if (ws != null)
        {
            try
            {
                // Add Item
                Workbook = ws.Parent as Microsoft.Office.Interop.Excel.Workbook;
                ReleaseWorkbook = true;
                // Workbook is assigned before ItemType because the ItemType setter reads defaults
                // from it.
                ItemType = WorkpaperItemType.Comment;
                SheetId = SheetUtils.GetSheetId(ws);
                _cell = range;
                Status = WorkpaperItemStatus.Created;
            }
            finally
            {
                // Only the worksheet reference is released; the workbook taken from its Parent
                // lives until OnClose.
                ComHelper.ReleaseCom(ref ws);
            }
        }

        Initialise(window, Workbook);
    }

    public WorkpaperItemViewModel(Window window, Microsoft.Office.Interop.Excel.Worksheet sheet)
    {
        // Add Item
        Workbook = sheet.Parent as Microsoft.Office.Interop.Excel.Workbook;
        ReleaseWorkbook = true;
        ItemType = WorkpaperItemType.Comment;
        SheetId = SheetUtils.GetSheetId(sheet);
        Range = null;
        Status = WorkpaperItemStatus.Created;

        Initialise(window, Workbook);
    }

    /// <summary>
    /// The workbook comes from the caller, so ReleaseWorkbook stays false.
    /// </summary>
    public WorkpaperItemViewModel(Window window, Microsoft.Office.Interop.Excel.Workbook workbook, string sheetId)
    {
        // Add Item
        Workbook = workbook;
        ItemType = WorkpaperItemType.Comment;
        SheetId = sheetId;
        Range = null;
        Status = WorkpaperItemStatus.Created;

        Initialise(window, Workbook);
    }

    private void Initialise(Window window, Microsoft.Office.Interop.Excel.Workbook workbook)
    {
        // The workpaper id may be null here; Save creates one on first save.
        WorkpaperId = Services.WorkpaperService.GetWorkpaperId(workbook);
        WorkpaperItemStatuses = Utilities.WorkpaperItemStatusUtility.GetStatusList();

        UpdateAttentionVisibility(ItemType);

        var sheets = SheetUtils.GetSheetNames(workbook).Where(s => s.Visible).ToList();
        // The blank entry at index 0 is the fallback selection when SheetId matches no visible
        // sheet.
        sheets.Insert(0, new SheetName { Visible = true });

        var sheet = sheets.FirstOrDefault(s => s.Id == SheetId) ?? sheets[0];
        // Example: an item whose SheetId belongs to a hidden sheet matches nothing, lands on the
        // blank entry, and gets its own entry named Current Item (Index) appended so its sheet id
        // is kept.
        if (string.IsNullOrEmpty(sheet.Id) && !string.IsNullOrEmpty(SheetId))
        {
            sheet = new SheetName { Id = SheetId, Name = "Current Item (Index)", Visible = true };
            sheets.Add(sheet);
        }

        SheetNames = sheets;
        SheetName = sheet;

        Window = window;

        // The commands are built last, after Window is set, because OK and Cancel close it.
        OkCommand = new OkCommand(this);
        CancelCommand = new CancelCommand(this);
        PostMessageCommand = new PostMessageCommand(this);
    }

    /// <summary>
    /// Fetches all users and, for a saved item, its conversation; failures only set ErrorMessage.
    /// </summary>
    public async Task LoadData()
    {
        try
        {
            var _apiService = new ApiService();
            IsLoading = true;

            var allUsers = await _apiService.GetHttpResponseAsync<List<UserV2Dto>>($"api/users")!;
            // The empty-Id user is the blank choice that the AttentionOfId setter turns into null.
            allUsers!.Insert(0, new UserV2Dto { Id = Guid.Empty });

            // AttentionOfId is captured before Users is replaced and written back afterwards,
            // undoing any change made to it while the list is swapped.
            var id = AttentionOfId;
            // Where is deferred, so the filter runs on each enumeration and checks AttentionOfId
            // at that moment.
            Users = allUsers.Where(u => ok(u));
            AttentionOfId = id;

            if (Id != Guid.Empty)
            {
                var result = await new WorkpaperItemService().GetWorkpaperItem(Id);
                // Messages are shown oldest first; a missing conversation leaves Messages null.
                Messages = result?.Conversation?.Messages?.OrderBy(m => m.CreatedDate);
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Reads the default attention-of user from a defined name in Workbook: MatterForPartner uses
    /// Firm_PartnerId, ReviewPoint Firm_ReviewerId, ClientQuery Firm_PreparerId.
    /// </summary>
    public void GetDefaultAttentionOfId(WorkpaperItemType type)
    {
        var attentionOfRangeName = String.Empty;

        switch (type)
        {
            case WorkpaperItemType.MatterForPartner:
                attentionOfRangeName = "Firm_PartnerId";
                break;
            case WorkpaperItemType.ReviewPoint:
                attentionOfRangeName = "Firm_ReviewerId";
                break;
            case WorkpaperItemType.ClientQuery:
                attentionOfRangeName = "Firm_PreparerId";
                break;
        }

        if (string.IsNullOrEmpty(attentionOfRangeName))
        {
            AttentionOfId = null;
        }

        var strAttentionOfId = RangeUtils.GetRangeValue(Workbook, attentionOfRangeName);
        // A value that is not a Guid, or is Guid.Empty, leaves AttentionOfId unchanged; an empty
        // value clears it.
        if (!string.IsNullOrEmpty(strAttentionOfId))
        {
            try
            {
                var guidAttentionOfId = new Guid(strAttentionOfId);
                if (guidAttentionOfId != Guid.Empty)
                {
                    AttentionOfId = guidAttentionOfId;
                }
            }
            catch
            {
            }
        }
        else
        {
            AttentionOfId = null;
        }

        // Visibility is refreshed whatever the lookup found.
        UpdateAttentionVisibility(type);
    }

    /// <summary>
    /// Returns false rather than throwing when validation or login fails or a step throws, putting
    /// the exception message in ErrorMessage.
    /// </summary>
    public async Task<bool> Save()
    {
        try
        {
            if (TestErrors())
            {
                return false;
            }

            var ok = await AppState.Login();
            if (!ok) return false;

            // Runs before the DTO is built because it sets Range, which the DTO carries.
            CreateRangeReference();

            // A workbook without a workpaper id gets one on first save, stored in WorkpaperId for
            // later saves and for OkCommand.
            var item = new WorkpaperItemDto
            {
                Id = Id,
                WorkpaperId = WorkpaperId ?? (WorkpaperId = await Services.WorkpaperService.CreateWorkpaperId(Workbook)).Value,
                ItemType = ItemType,
                SheetId = SheetId,
                Range = Range,
                Title = Title,
                Description = Description,
                AuthorId = AuthorId,
                AttentionOfId = AttentionOfId,
                Status = Status
            };

            await new Services.WorkpaperItemService().SaveItem(item);

            // Once this Id is non-empty IsAdd turns false, so later saves skip
            // CreateRangeReference.
            Id = item.Id;
            return true;
        }
        catch (Exception e)
        {
            ErrorMessage = e.Message;
            return false;
        }
    }

    /// <summary>
    /// Create named range and hyperlink from the item to the cell, e.g. Go_Item_Is_revenue_BF_D123_
    /// </summary>
    private void CreateRangeReference()
    {
        // Only a new item with a single target cell and a title gets a link.
        if (!IsAdd || _cell == null || _cell.Count > 1 || Title == null)
            return;

        Worksheet sheet;
        if (_cell.Parent is not Worksheet ws0)
            return;

        sheet = ws0;

        var targetIsProtected = sheet.ProtectContents;
        // The name is added to the worksheet's Names collection, and that same collection is
        // checked for clashes.
        var workbookNames = sheet.Names;

        // A protected sheet is unprotected for the edits and protected again in finally, even when
        // a step fails.
        if (targetIsProtected)
            sheet.Unprotect(Type.Missing);
        Name name = null;
        Hyperlinks cellHyperlinks = null;
        try
        {
            // If the cell is blank, give it a value
            if (string.IsNullOrEmpty(_cell.Value2?.ToString()))
            {
                _cell.Value2 = "Item Link";
            }

            // Create named range
            Range = GetSafeNamedRange(Title, workbookNames);
            name = workbookNames.Add(Range, _cell, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            // Create hyperlink
            cellHyperlinks = _cell.Hyperlinks;
            // No external address is given; the sub-address is the new name, so the link jumps to
            // the named cell.
            cellHyperlinks.Add(_cell, string.Empty, name.Name, "Go to Workpaper Item");

            // Format cell to show it has a cross-reference
            var formatting = new Formatting();
            formatting.ApplyBorder(_cell, Pos.All, XlLineStyle.xlContinuous, GlobalFormatting.ItemBorderColor);
        }
        catch (Exception e)
        {
            // Failures are only logged, so Save still sends the item.
            Log.Error(e, "Error creating named range for Workpaper Item");
        }
        finally
        {
            if (targetIsProtected)
                SheetUtils.ProtectSheet(sheet, true);
            // Releases the references taken here; _cell itself is kept for OnClose.
            ComHelper.ReleaseCom(ref sheet);
            ComHelper.ReleaseCom(ref workbookNames);
            ComHelper.ReleaseCom(ref name);
            ComHelper.ReleaseCom(ref cellHyperlinks);
        }
    }

    // Builds a valid named range from the title (prefixed, letters, digits and underscores only, at most 100 characters)
    // and makes sure the name is not already being used within the current Excel workbook
    private static String GetSafeNamedRange(string title, Names names)
    {
        var sb = new StringBuilder("Go_Item_");
        // Example: the title Is revenue B/F? keeps only letters and digits, giving
        // Go_Item_IsrevenueBF.
        foreach (var c in title)
        {
            if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_')
            {
                sb.Append(c);
            }
        }
        // The 100-character cut happens before any suffix, so a suffixed name can run past it.
        string baseName = sb.ToString(0, sb.Length >= 100 ? 100 : sb.Length);
        string uniqueName = baseName;
        var suffix = 0;

        // Names are read once so every candidate is checked against the same snapshot.
        var currentNames = names.Cast<Name>().ToList();
        // Example: if Go_Item_IsrevenueBF is taken the loop tries Go_Item_IsrevenueBF_1, then _2,
        // until one is free.
        while (NamedRangeExists(uniqueName, currentNames))
        {
            suffix++;
            uniqueName = $"{baseName}_{suffix}";
        }

        return uniqueName;
    }

    // Returns true if a name ending with the passed string is already being used in the current Excel workbook
    private static Boolean NamedRangeExists(String namedRange, IEnumerable<Name> names)
    {
        // Matching by ending also counts a sheet-qualified name such as Sheet1!Go_Item_X as a
        // clash for Go_Item_X.
        return names.Any(n => n.Name.EndsWith(namedRange));
    }

    public void UpdateAttentionVisibility(WorkpaperItemType type)
    {
        var showForTypes = new List<WorkpaperItemType>
        {
            WorkpaperItemType.ReviewPoint,
            WorkpaperItemType.MatterForPartner,
            WorkpaperItemType.ClientQuery
        };
        // The attention-of picker shows only for review points, matters for partner and client
        // queries.
        ShowAttentionOf = showForTypes.Contains(type);
    }

    public void OnClose()
    {
        // The workbook is released only when this view model obtained it; the cell release call is
        // made in every case.
        if (ReleaseWorkbook && Workbook != null)
        {
            var wb = Workbook;
            ComHelper.ReleaseCom(ref wb);
        }

        ComHelper.ReleaseCom(ref _cell);
    }

    /// <summary>
    /// Active users always pass; an inactive user passes only while it is the attention-of user, so
    /// an existing assignment still displays.
    /// </summary>
    private bool ok(UserV2Dto u)
    {
        if (u.Inactive)
            return u.Id == AttentionOfId;
        return true;
    }
}
