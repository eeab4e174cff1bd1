/*
 * Registers the Excel COM add-in and builds its user interface: a backstage tab, a Workpapers
 * ribbon tab, extra entries on the cell right-click menu, a right-side task pane and three
 * keyboard shortcuts. It also routes Excel application events and control clicks to AppState,
 * UserActions and the other services. Activation, open and calculation events call
 * AppState.AssignActiveWorkbookConfig. Sheet changes, double-clicks and followed hyperlinks on the
 * Index, Home and other sheets are dispatched to named actions. IgnoreActivate suppresses
 * activation-driven work. _isFirstTime and _iCounter drive a single unload and reload of a
 * companion add-in through messages the module sends to itself. COM objects taken inside handlers
 * are passed to ReleaseCom in finally blocks.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AddinExpress.MSO;
using AddinExpress.XL;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Central.Model;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Import.General;
using Workpapers.Next.Model;
using Workpapers.Next.Properties;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;
using Workpapers.Next.Utilities.Reporting;
using static Workpapers.Next.Common.ComHelper;
using Application = System.Windows.Forms.Application;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Workpapers.Next
{
    /// <summary>
    /// The Guid and ProgId attributes give the class its COM identity. AddinRegister and
    /// AddinUnregister register and unregister the module under that identity, so changing either
    /// value registers it as a different COM class.
    /// </summary>
    [Guid("80E92C65-0F44-465B-82D2-C4B368238E6B")]
    [ProgId("Workpapers.Next.AddinModule")]
    public class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// This is the base of the Windows WM_USER message range. The two private ids derived from
        /// it at the end of the class are 1025 and 1026. They are sent through SendMessage and
        /// handled in AddinModule_OnSendMessage.
        /// </summary>
        const int WmUser = 1024;

        #region [ components ]

        /// <summary>
        /// Required by the Add-in Express add-in module
        /// under COM and the .NET Framework Component Designer 
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Every Excel application event this module reacts to comes through this component. Its
        /// handlers are attached in InitializeComponent.
        /// </summary>
        private ADXExcelAppEvents adxExcelEvents;
        private AddinExpress.MSO.ADXBackstageView adxBackstageView1;
        private AddinExpress.MSO.ADXBackstageTab wpnTab;
        private AddinExpress.MSO.ADXBackstageGroup adxBackstageGroup1;
        /// <summary>
        /// The order of the items carries meaning. Index 0 is cloudCheck and index 1 is localCheck.
        /// OnShow and OnChange map these indexes to the useCloud setting values "true" and "false".
        /// </summary>
        private AddinExpress.MSO.ADXBackstageRadioGroup connectionTypeGroup;
        private AddinExpress.MSO.ADXBackstageItem cloudCheck;
        private AddinExpress.MSO.ADXBackstageItem localCheck;
        private AddinExpress.MSO.ADXBackstageGroup adxBackstageGroup2;
        private AddinExpress.MSO.ADXBackstageImageControl adxBackstageImageControl1;
        private System.Windows.Forms.ImageList imageList1;
        private AddinExpress.MSO.ADXBackstageLabelControl versionLabel;
        private AddinExpress.MSO.ADXBackstageLabelControl adxBackstageLabelControl2;
        private AddinExpress.MSO.ADXKeyboardShortcut adxKeyboardShortcut1;
        private AddinExpress.MSO.ADXBackstageLabelControl autoUpdateLabel;
        private AddinExpress.MSO.ADXKeyboardShortcut adxKeyboardShortcut2;
        /// <summary>
        /// This backstage group is shown only when a product mode is active.
        /// SetUserDetailsVisibility toggles it together with its four children. The callers then
        /// decide which of Login or Logout stays visible.
        /// </summary>
        private AddinExpress.MSO.ADXBackstageGroup UserDetails;
        private AddinExpress.MSO.ADXBackstageGroupButton LogoutButton;
        private AddinExpress.MSO.ADXBackstageGroupButton LoginButton;
        private AddinExpress.MSO.ADXBackstageLabelControl UsernameLabel;
        private AddinExpress.MSO.ADXBackstageLabelControl FirmLabel;
        private AddinExpress.MSO.ADXRibbonTab WorkpapersRibbonTab;
        private AddinExpress.MSO.ADXRibbonGroup IntegrationGroup;
        private AddinExpress.MSO.ADXRibbonButton RefreshData;
        private AddinExpress.MSO.ADXRibbonGroup ReconciliationGroup;
        private AddinExpress.MSO.ADXRibbonButton AddReconciliationFieldButton;
        private AddinExpress.MSO.ADXRibbonButton ReferenceFormulaButton;
        private AddinExpress.MSO.ADXRibbonButton SelectFile;
        private System.Windows.Forms.ImageList imageList128x128;
        private AddinExpress.MSO.ADXRibbonGroup Queries;
        private AddinExpress.MSO.ADXRibbonButton QueryManagement;
        private AddinExpress.MSO.ADXRibbonButton AddQuery;
        private AddinExpress.MSO.ADXRibbonButton ViewQueries;
        private AddinExpress.MSO.ADXRibbonGroup AdminGroup;
        private AddinExpress.MSO.ADXRibbonButton ResetWorkpaper;
        private AddinExpress.MSO.ADXRibbonGroup ManageGroup;
        private AddinExpress.MSO.ADXRibbonSeparator adxRibbonSeparator1;
        /// <summary>
        /// This is the only public ribbon control here. RefreshDisplayedStatus writes the current
        /// workbook status into its caption.
        /// </summary>
        public AddinExpress.MSO.ADXRibbonMenu Status;
        private AddinExpress.MSO.ADXRibbonButton SetCreated;
        private AddinExpress.MSO.ADXRibbonMenuSeparator adxRibbonMenuSeparator1;
        private AddinExpress.MSO.ADXRibbonButton SetInProgress;
        private AddinExpress.MSO.ADXRibbonButton SetClientQuery;
        private AddinExpress.MSO.ADXRibbonButton SetReadyForReview;
        private AddinExpress.MSO.ADXRibbonButton SetReview;
        private AddinExpress.MSO.ADXRibbonButton SetFinalReview;
        private AddinExpress.MSO.ADXRibbonMenuSeparator adxRibbonMenuSeparator2;
        private AddinExpress.MSO.ADXRibbonButton SetComplete;
        /// <summary>
        /// Adds three buttons to Excel's "Cell" right-click command bar. Temporary means the
        /// controls are not kept in Excel's command bar customisations between sessions.
        /// </summary>
        private AddinExpress.MSO.ADXContextMenu excelContextMenu;
        private AddinExpress.MSO.ADXCommandBarButton ViewLedgerButton;
        private AddinExpress.MSO.ADXCommandBarButton CreateWorkpaperItem;
        private AddinExpress.MSO.ADXRibbonButton ResetAsStarter;
        private AddinExpress.MSO.ADXRibbonSeparator adxRibbonSeparator2;
        private AddinExpress.MSO.ADXRibbonGroup ToolsGroup;
        private AddinExpress.MSO.ADXRibbonButton RepairFormula;
        private AddinExpress.MSO.ADXRibbonLabel StatusLabel;
        private AddinExpress.MSO.ADXRibbonButton FormatReviewedButton;
        private AddinExpress.MSO.ADXRibbonBox adxRibbonBox1;
        private AddinExpress.MSO.ADXRibbonButton FormatReworkButton;
        private AddinExpress.MSO.ADXRibbonButton FormatReadyButton;
        private AddinExpress.MSO.ADXRibbonGroup StatusGroup;
        private AddinExpress.MSO.ADXRibbonLabel CellReviewLabel;
        private AddinExpress.MSO.ADXRibbonMenu adxRibbonMenuReview;
        private AddinExpress.MSO.ADXRibbonLabel adxRibbonLabel1;
        private AddinExpress.MSO.ADXRibbonButton GenerateIndexButton;
        /// <summary>
        /// Hosts the MainItemPane docked on the right. GetMainItemPane reads the pane instance from
        /// the collection item, and the ADXInitialize handler sets a non-public option on this
        /// manager.
        /// </summary>
        private AddinExpress.XL.ADXExcelTaskPanesManager adxExcelTaskPanesManager;
        private AddinExpress.XL.ADXExcelTaskPanesCollectionItem adxExcelTaskPanesCollectionItem;
        private AddinExpress.MSO.ADXRibbonButton ResetTemplate;
        /// <summary>
        /// This is a toggle button. Its pressed state is copied into AppState.TemplateEditMode. The
        /// double-click and hyperlink handlers read that flag to keep working when no product mode
        /// is set.
        /// </summary>
        private AddinExpress.MSO.ADXRibbonButton TemplateEditMode;
        private AddinExpress.MSO.ADXCommandBarButton PasteSmartLink;
        /// <summary>
        /// Bound to Ctrl+Shift+V. It pastes a smart link into the active cell, doing the same work
        /// as the Paste SmartLink context menu entry.
        /// </summary>
        private AddinExpress.MSO.ADXKeyboardShortcut PasteSmartLinkKeyboardShortcut;

        #endregion 

        #region [ ctor and InitializeComponent ]

        /// <summary>
        /// Visual styles are enabled before InitializeComponent creates any components, because
        /// EnableVisualStyles only affects controls created after it. Assigning SecurityProtocol
        /// replaces the process-wide protocol set, so later ServicePoint-based connections
        /// negotiate TLS 1.2 only.
        /// </summary>
        public AddinModule()
        {
            Application.EnableVisualStyles();

            InitializeComponent();

            Application.ThreadException += Application_ThreadException;

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Logs WinForms UI-thread exceptions at fatal level. The exception is not rethrown or
        /// shown to the user.
        /// </summary>
        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Log.Fatal(e.Exception, "Application thread exception!");
        }

        /// <summary>
        /// When set, WindowActivate, WorkbookOpen, AfterCalculate and WorkbookActivate return early
        /// without reassigning the active workbook config. SheetActivate does not read this flag.
        /// </summary>
        public bool IgnoreActivate { get; set; }

        /// <summary>
        /// Each component is created against the shared components container. The Excel events, the
        /// backstage tab, the ribbon tab with its seven groups, the cell context menu, the task
        /// pane and the shortcuts are then configured and wired to handlers in this class. Each
        /// child copies its parent's Ribbons value, so every control targets the Excel workbook
        /// ribbon. The Id strings name the controls in the ribbon markup and must stay unique.
        /// Button images are chosen by index into imageList128x128; for example, Image = 9 selects
        /// Connect_File_A.png. Reordering the SetKeyName entries therefore changes which icon each
        /// button shows.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new 
				System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
			this.adxExcelEvents = new AddinExpress.MSO.ADXExcelAppEvents(this.components);
			this.adxBackstageView1 = new AddinExpress.MSO.ADXBackstageView(this.components);
			this.wpnTab = new AddinExpress.MSO.ADXBackstageTab(this.components);
			this.UserDetails = new AddinExpress.MSO.ADXBackstageGroup(this.components);
			this.UsernameLabel = new AddinExpress.MSO.ADXBackstageLabelControl(this.components);
			this.FirmLabel = new AddinExpress.MSO.ADXBackstageLabelControl(this.components);
			this.LogoutButton = new AddinExpress.MSO.ADXBackstageGroupButton(this.components);
			this.LoginButton = new AddinExpress.MSO.ADXBackstageGroupButton(this.components);
			this.adxBackstageGroup1 = new AddinExpress.MSO.ADXBackstageGroup(this.components);
			this.connectionTypeGroup = new AddinExpress.MSO.ADXBackstageRadioGroup(this.components);
			this.cloudCheck = new AddinExpress.MSO.ADXBackstageItem(this.components);
			this.localCheck = new AddinExpress.MSO.ADXBackstageItem(this.components);
			this.adxBackstageGroup2 = new AddinExpress.MSO.ADXBackstageGroup(this.components);
			this.versionLabel = new AddinExpress.MSO.ADXBackstageLabelControl(this.components);
			this.adxBackstageLabelControl2 = new AddinExpress.MSO.ADXBackstageLabelControl(this.components);
			this.autoUpdateLabel = new AddinExpress.MSO.ADXBackstageLabelControl(this.components);
			this.adxBackstageImageControl1 = new AddinExpress.MSO.ADXBackstageImageControl(this.components);
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.adxKeyboardShortcut1 = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
			this.adxKeyboardShortcut2 = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
			this.WorkpapersRibbonTab = new AddinExpress.MSO.ADXRibbonTab(this.components);
			this.StatusGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
			this.StatusLabel = new AddinExpress.MSO.ADXRibbonLabel(this.components);
			this.Status = new AddinExpress.MSO.ADXRibbonMenu(this.components);
			this.adxRibbonMenuSeparator1 = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
			this.SetCreated = new AddinExpress.MSO.ADXRibbonButton(this.components);
			this.SetInProgress = new AddinExpress.MSO.ADXRibbonButton(this.components);
			this.SetClientQuery = new AddinExpress.MSO.ADXRibbonButton(this.components);
			this.SetReadyForReview = new AddinExpress.MSO.ADXRibbonButton(this.components);
			this.SetReview = new AddinExpress.MSO.ADXRibbonButton(this.components);
			this.SetFinalReview = new AddinExpress.MSO.ADXRibbonButton(this.components);
			this.adxRibbonMenuSeparator2 = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
			this.SetComplete = new AddinExpress.MSO.ADXRibbonButton(this.components);
			this.ManageGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
			this.adxRibbonBox1 = new AddinExpress.MSO.ADXRibbonBox(this.components);
			this.CellReviewLabel = new AddinExpress.MSO.ADXRibbonLabel(this.components);
			this.adxRibbonMenuReview = new AddinExpress.MSO.ADXRibbonMenu(this.components);
			this.FormatReviewedButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
			this.FormatReadyButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
			this.FormatReworkButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
			this.Queries = new AddinExpress.MSO.ADXRibbonGroup(this.components);
			this.QueryManagement = new AddinExpress.MSO.ADXRibbonButton(this.components);
				this.imageList128x128 = new System.Windows.Forms.ImageList(this.components);
				this.adxRibbonSeparator1 = new AddinExpress.MSO.ADXRibbonSeparator(this.components);
				this.adxRibbonLabel1 = new AddinExpress.MSO.ADXRibbonLabel(this.components);
				this.AddQuery = new AddinExpress.MSO.ADXRibbonButton(this.components);
				this.ViewQueries = new AddinExpress.MSO.ADXRibbonButton(this.components);
				this.IntegrationGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
				this.RefreshData = new AddinExpress.MSO.ADXRibbonButton(this.components);
				this.SelectFile = new AddinExpress.MSO.ADXRibbonButton(this.components);
				this.ReconciliationGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
				this.AddReconciliationFieldButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
				this.ReferenceFormulaButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
				this.AdminGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
				this.ResetWorkpaper = new AddinExpress.MSO.ADXRibbonButton(this.components);
				this.adxRibbonSeparator2 = new AddinExpress.MSO.ADXRibbonSeparator(this.components);
				this.ResetAsStarter = new AddinExpress.MSO.ADXRibbonButton(this.components);
				this.ResetTemplate = new AddinExpress.MSO.ADXRibbonButton(this.components);
				this.ToolsGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
			    this.GenerateIndexButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
			    this.RepairFormula = new AddinExpress.MSO.ADXRibbonButton(this.components);
			    this.TemplateEditMode = new AddinExpress.MSO.ADXRibbonButton(this.components);
				this.excelContextMenu = new AddinExpress.MSO.ADXContextMenu(this.components);
				this.ViewLedgerButton = new AddinExpress.MSO.ADXCommandBarButton(this.components);
				this.CreateWorkpaperItem = new AddinExpress.MSO.ADXCommandBarButton(this.components);
			    this.PasteSmartLink = new AddinExpress.MSO.ADXCommandBarButton(this.components);
				this.adxExcelTaskPanesManager = new AddinExpress.XL.ADXExcelTaskPanesManager(this.components);
				this.adxExcelTaskPanesCollectionItem = new AddinExpress.XL.ADXExcelTaskPanesCollectionItem(this.components);
			    this.PasteSmartLinkKeyboardShortcut = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
			    // 
			    // adxExcelEvents
			    // 
			    this.adxExcelEvents.SheetSelectionChange += new AddinExpress.MSO.ADXExcelSheet_EventHandler(this.adxExcelEvents_SheetSelectionChange);
				this.adxExcelEvents.SheetBeforeDoubleClick += new AddinExpress.MSO.ADXExcelSheetBefore_EventHandler(this.adxExcelEvents_SheetBeforeDoubleClick);
				this.adxExcelEvents.SheetActivate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.adxExcelEvents_SheetActivate);
				this.adxExcelEvents.SheetChange += new AddinExpress.MSO.ADXExcelSheet_EventHandler(this.adxExcelEvents_SheetChange);
				this.adxExcelEvents.WorkbookOpen += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.adxExcelEvents_WorkbookOpen);
				this.adxExcelEvents.WorkbookActivate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.adxExcelEvents_WorkbookActivate);
				this.adxExcelEvents.WorkbookBeforeClose += new AddinExpress.MSO.ADXHostBeforeAction_EventHandler(this.adxExcelEvents_WorkbookBeforeClose);
				this.adxExcelEvents.WindowActivate += new AddinExpress.MSO.ADXHostWindow_EventHandler(this.adxExcelEvents_WindowActivate);
				this.adxExcelEvents.SheetFollowHyperlink += new AddinExpress.MSO.ADXExcelHyperlink_EventHandler(this.adxExcelEvents_SheetFollowHyperlink);
				this.adxExcelEvents.AfterCalculate += new System.EventHandler(this.adxExcelEvents_AfterCalculate);
				this.adxExcelEvents.ProtectedViewWindowOpen += new AddinExpress.MSO.ADXExcelProtectedViewWindowOpen_EventHandler(this.adxExcelEvents_ProtectedViewWindowOpen);
				this.adxExcelEvents.ProtectedViewWindowBeforeEdit += new AddinExpress.MSO.ADXExcelProtectedViewWindowBeforeEdit_EventHandler(this.adxExcelEvents_ProtectedViewWindowBeforeEdit);
				// 
				// adxBackstageView1
				// 
				this.adxBackstageView1.Controls.Add(this.wpnTab);
				this.adxBackstageView1.Id = "adxBackstageView_e91c473f2cb949c88b736ca875feeb29";
				this.adxBackstageView1.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
				this.adxBackstageView1.OnShow += new AddinExpress.MSO.ADXBackstage_EventHandler(this.adxBackstageView1_OnShow);
				// 
				// wpnTab
				// 
				this.wpnTab.Caption = "Smart Workpapers";
				this.wpnTab.FirstColumn.Add(this.UserDetails);
				this.wpnTab.FirstColumn.Add(this.adxBackstageGroup1);
				this.wpnTab.FirstColumnMaxWidth = 420;
				this.wpnTab.Id = "adxBackstageTab_aabda40fcb804f57b96a0d9d056733d0";
				this.wpnTab.Ribbons = this.adxBackstageView1.Ribbons;
				this.wpnTab.SecondColumn.Add(this.adxBackstageGroup2);
				this.wpnTab.Title = "Smart Workpapers";
				// 
				// UserDetails
				// 
				this.UserDetails.Caption = "User Details";
				this.UserDetails.Id = "adxBackstageGroup_eac29140236c43d481fe2ee8640b1e94";
				this.UserDetails.Ribbons = this.wpnTab.Ribbons;
				this.UserDetails.TopItems.Add(this.UsernameLabel);
				this.UserDetails.TopItems.Add(this.FirmLabel);
				this.UserDetails.TopItems.Add(this.LogoutButton);
				this.UserDetails.TopItems.Add(this.LoginButton);
				// 
				// UsernameLabel
				// 
				this.UsernameLabel.Caption = "My Name";
				this.UsernameLabel.Id = "adxBackstageLabelControl_a44e74ac3a8648899de7a5faced9693b";
				this.UsernameLabel.Ribbons = this.UserDetails.Ribbons;
				// 
				// FirmLabel
				// 
				this.FirmLabel.Caption = "Firm Label";
				this.FirmLabel.Id = "adxBackstageLabelControl_63779e5d898944b4a8bbf68b05f24838";
				this.FirmLabel.Ribbons = this.UserDetails.Ribbons;
				// 
				// LogoutButton
				// 
				this.LogoutButton.Caption = "Logout";
				this.LogoutButton.Id = "adxBackstageGroupButton_fd868cea9e644d2ba458e78abbf25191";
				this.LogoutButton.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.LogoutButton.Ribbons = this.UserDetails.Ribbons;
				this.LogoutButton.OnClick += new AddinExpress.MSO.ADXRibbonOnClick_EventHandler(this.LogoutButton_OnClick);
				// 
				// LoginButton
				// 
				this.LoginButton.Caption = "Login";
				this.LoginButton.Id = "adxBackstageGroupButton_40f72dd9d6be4f4ebbd8f46db2a521e0";
				this.LoginButton.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.LoginButton.Ribbons = this.UserDetails.Ribbons;
				this.LoginButton.OnClick += new AddinExpress.MSO.ADXRibbonOnClick_EventHandler(this.LoginButton_OnClick);
				// 
				// adxBackstageGroup1
				// 
				this.adxBackstageGroup1.Caption = "Settings";
				this.adxBackstageGroup1.Id = "adxBackstageGroup_43059fa1b45a4a1e89fe75181620ed64";
				this.adxBackstageGroup1.Ribbons = this.UserDetails.Ribbons;
				this.adxBackstageGroup1.TopItems.Add(this.connectionTypeGroup);
				this.adxBackstageGroup1.Visible = false;
				// 
				// connectionTypeGroup
				// 
				this.connectionTypeGroup.Caption = " Connection Type";
				this.connectionTypeGroup.Id = "adxBackstageRadioGroup_40e2817394f3449cb450d1ed9f81e58b";
				this.connectionTypeGroup.Items.Add(this.cloudCheck);
				this.connectionTypeGroup.Items.Add(this.localCheck);
				this.connectionTypeGroup.Ribbons = this.adxBackstageGroup1.Ribbons;
				this.connectionTypeGroup.OnChange += new AddinExpress.MSO.ADXRibbonOnActionChange_EventHandler(this.connectionTypeGroup_OnChange);
				// 
				// cloudCheck
				// 
				this.cloudCheck.Caption = "Use Smart Workpapers Cloud";
				this.cloudCheck.Id = "adxBackstageItem_453b69f3238b43c2936cc4b985b72bec";
				// 
				// localCheck
				// 
				this.localCheck.Caption = "Use Local Files";
				this.localCheck.Id = "adxBackstageItem_1c9009851d264a5fbd113793efdff543";
				// 
				// adxBackstageGroup2
				// 
				this.adxBackstageGroup2.BottomItems.Add(this.versionLabel);
				this.adxBackstageGroup2.BottomItems.Add(this.adxBackstageLabelControl2);
				this.adxBackstageGroup2.BottomItems.Add(this.autoUpdateLabel);
				this.adxBackstageGroup2.Caption = "About Smart Workpapers";
				this.adxBackstageGroup2.Id = "adxBackstageGroup_bde0a5d6547f4eb6940a931a2197551b";
				this.adxBackstageGroup2.Ribbons = this.adxBackstageGroup1.Ribbons;
				this.adxBackstageGroup2.TopItems.Add(this.adxBackstageImageControl1);
				// 
				// versionLabel
				// 
				this.versionLabel.Caption = "Version: ";
				this.versionLabel.Id = "adxBackstageLabelControl_7be02e45a2a140f293cc41b4248ac172";
				this.versionLabel.Ribbons = this.adxBackstageGroup2.Ribbons;
				// 
				// adxBackstageLabelControl2
				// 
				this.adxBackstageLabelControl2.Caption = "Smart Workpapers by IxsaLia ©2017";
				this.adxBackstageLabelControl2.Id = "adxBackstageLabelControl_890cfadb32c249b2bf26d197ba41c034";
				this.adxBackstageLabelControl2.Ribbons = this.adxBackstageGroup2.Ribbons;
				// 
				// autoUpdateLabel
				// 
				this.autoUpdateLabel.Caption = "This version is...";
				this.autoUpdateLabel.Id = "adxBackstageLabelControl_197c4080620f459d8b1cae04e5ffec82";
				this.autoUpdateLabel.Ribbons = this.adxBackstageGroup2.Ribbons;
				// 
				// adxBackstageImageControl1
				// 
				this.adxBackstageImageControl1.Glyph = Resources.Brand;
				this.adxBackstageImageControl1.Id = "adxBackstageImageControl_606bd66959f64b3a9cb400d362d0376c";
				this.adxBackstageImageControl1.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.adxBackstageImageControl1.Ribbons = this.adxBackstageGroup2.Ribbons;
				// 
				// imageList1
				// 
				this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
				this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
				this.imageList1.Images.SetKeyName(0, "brand.png");
				// 
				// adxKeyboardShortcut1
				// 
				this.adxKeyboardShortcut1.ShortcutText = "Ctrl+Shift+Z";
				this.adxKeyboardShortcut1.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
				this.adxKeyboardShortcut1.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.adxKeyboardShortcut1_Action);
				// 
				// adxKeyboardShortcut2
				// 
				this.adxKeyboardShortcut2.ShortcutText = "Ctrl+Shift+B";
				this.adxKeyboardShortcut2.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
				this.adxKeyboardShortcut2.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.adxKeyboardShortcut1_Action);
				// 
				// WorkpapersRibbonTab
				// 
				this.WorkpapersRibbonTab.Caption = "Workpapers";
				this.WorkpapersRibbonTab.Controls.Add(this.StatusGroup);
				this.WorkpapersRibbonTab.Controls.Add(this.ManageGroup);
				this.WorkpapersRibbonTab.Controls.Add(this.Queries);
				this.WorkpapersRibbonTab.Controls.Add(this.IntegrationGroup);
				this.WorkpapersRibbonTab.Controls.Add(this.ReconciliationGroup);
				this.WorkpapersRibbonTab.Controls.Add(this.AdminGroup);
				this.WorkpapersRibbonTab.Controls.Add(this.ToolsGroup);
				this.WorkpapersRibbonTab.Id = "adxRibbonTab_913e8d278b2647e78985e5e2a7a0c811";
				this.WorkpapersRibbonTab.Ribbons = this.adxBackstageView1.Ribbons;
				// 
				// StatusGroup
				// 
				this.StatusGroup.Caption = "Status";
				this.StatusGroup.Controls.Add(this.StatusLabel);
				this.StatusGroup.Controls.Add(this.Status);
				this.StatusGroup.Id = "adxRibbonGroup_7c95698415864eabb02ae5dc3e9bf884";
				this.StatusGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.StatusGroup.Ribbons = this.adxBackstageView1.Ribbons;
				// 
				// StatusLabel
				// 
				this.StatusLabel.Caption = "Workbook Status";
				this.StatusLabel.Id = "adxRibbonLabel_1afa54e32a9245deba28848c23e64b9d";
				this.StatusLabel.Ribbons = this.StatusGroup.Ribbons;
				// 
				// Status
				// 
				this.Status.Caption = "Please select...";
				this.Status.Controls.Add(this.adxRibbonMenuSeparator1);
				this.Status.Controls.Add(this.SetCreated);
				this.Status.Controls.Add(this.SetInProgress);
				this.Status.Controls.Add(this.SetClientQuery);
				this.Status.Controls.Add(this.SetReadyForReview);
				this.Status.Controls.Add(this.SetReview);
				this.Status.Controls.Add(this.SetFinalReview);
				this.Status.Controls.Add(this.adxRibbonMenuSeparator2);
				this.Status.Controls.Add(this.SetComplete);
				this.Status.Id = "adxRibbonMenu_db96d70d3a644362b31840c873d6f4e5";
				this.Status.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.Status.Ribbons = this.StatusGroup.Ribbons;
				// 
				// adxRibbonMenuSeparator1
				// 
				this.adxRibbonMenuSeparator1.Caption = "Progress";
				this.adxRibbonMenuSeparator1.Id = "adxRibbonMenuSeparator_bb64b3f283c44a04b28c5fc38f38d21b";
				this.adxRibbonMenuSeparator1.Ribbons = this.Status.Ribbons;
				// 
				// SetCreated
				// 
				this.SetCreated.Caption = "Created";
				this.SetCreated.Id = "adxRibbonButton_888b73e6f8734628a6d1f66520b798bd";
				this.SetCreated.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.SetCreated.Ribbons = this.Status.Ribbons;
				this.SetCreated.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SetCreated_OnClick);
				// 
				// SetInProgress
				// 
				this.SetInProgress.Caption = "In Progress";
				this.SetInProgress.Id = "adxRibbonButton_f29767d33d1442d8ac8f4eb871b3941f";
				this.SetInProgress.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.SetInProgress.Ribbons = this.Status.Ribbons;
				this.SetInProgress.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SetInProgress_OnClick);
				// 
				// SetClientQuery 
				// 
				this.SetClientQuery.Caption = "Client Query";
				this.SetClientQuery.Id = "adxRibbonButton_0a01c52a5b5348569d11cc10911e2626";
				this.SetClientQuery.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.SetClientQuery.Ribbons = this.Status.Ribbons;
				this.SetClientQuery.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SetClientQuery_OnClick);
				// 
				// SetReadyForReview
				// 
				this.SetReadyForReview.Caption = "Ready For Review";
				this.SetReadyForReview.Id = "adxRibbonButton_30cddb46ba9e41d78c23d29a54e7b6b2";
				this.SetReadyForReview.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.SetReadyForReview.Ribbons = this.Status.Ribbons;
				this.SetReadyForReview.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SetReadyForReview_OnClick);
				// 
				// SetReview
				// 
				this.SetReview.Caption = "Review";
				this.SetReview.Id = "adxRibbonButton_57a6772118094189a46f2cc70a75e893";
				this.SetReview.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.SetReview.Ribbons = this.Status.Ribbons;
				this.SetReview.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SetReview_OnClick);
				// 
				// SetFinalReview
				// 
				this.SetFinalReview.Caption = "Final Review";
				this.SetFinalReview.Id = "adxRibbonButton_ed3545e07b074fe1b8e73b8eb435b3fc";
				this.SetFinalReview.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.SetFinalReview.Ribbons = this.Status.Ribbons;
				this.SetFinalReview.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SetFinalReview_OnClick);
				// 
				// adxRibbonMenuSeparator2
				// 
				this.adxRibbonMenuSeparator2.Caption = "Finalise";
				this.adxRibbonMenuSeparator2.Id = "adxRibbonMenuSeparator_3281eb2c0b6b420c8e966138ff51fe5a";
				this.adxRibbonMenuSeparator2.Ribbons = this.Status.Ribbons;
				// 
				// SetComplete
				// 
				this.SetComplete.Caption = "Complete";
				this.SetComplete.Id = "adxRibbonButton_d03d6d312de4451289154764b6e8ca19";
				this.SetComplete.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.SetComplete.Ribbons = this.Status.Ribbons;
				this.SetComplete.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SetComplete_OnClick);
				// 
				// ManageGroup
				// 
				this.ManageGroup.Caption = "Review";
				this.ManageGroup.Controls.Add(this.adxRibbonBox1);
				this.ManageGroup.Id = "adxRibbonGroup_1448c6b06513447caec9f54d2a8593e5";
				this.ManageGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.ManageGroup.Ribbons = this.adxBackstageView1.Ribbons;
				// 
				// adxRibbonBox1
				// 
				this.adxRibbonBox1.BoxStyle = AddinExpress.MSO.ADXRibbonXBoxStyle.adxRibbonXBoxStyleVertical;
				this.adxRibbonBox1.Controls.Add(this.CellReviewLabel);
				this.adxRibbonBox1.Controls.Add(this.adxRibbonMenuReview);
				this.adxRibbonBox1.Id = "adxRibbonBox_d3e17afbed374fbdb7b3908e153e2c51";
				this.adxRibbonBox1.Ribbons = this.ManageGroup.Ribbons;
				// 
				// CellReviewLabel
				// 
				this.CellReviewLabel.Caption = "Cell Review";
				this.CellReviewLabel.Id = "adxRibbonLabel_001a7198f81c4e1ab429fe9c1412ce2d";
				this.CellReviewLabel.Ribbons = this.adxRibbonBox1.Ribbons;
				// 
				// adxRibbonMenuReview
				// 
				this.adxRibbonMenuReview.Caption = "Please select";
				this.adxRibbonMenuReview.Controls.Add(this.FormatReviewedButton);
				this.adxRibbonMenuReview.Controls.Add(this.FormatReadyButton);
				this.adxRibbonMenuReview.Controls.Add(this.FormatReworkButton);
				this.adxRibbonMenuReview.Id = "adxRibbonMenu_2e2f551b7d61455ba411f9aeabe161fd";
				this.adxRibbonMenuReview.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.adxRibbonMenuReview.Ribbons = this.adxRibbonBox1.Ribbons;
				// 
				// FormatReviewedButton
				// 
				this.FormatReviewedButton.Caption = "Reviewed";
				this.FormatReviewedButton.Id = "adxRibbonButton_00454a140adf40d3b2320198a182d987";
				this.FormatReviewedButton.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.FormatReviewedButton.Ribbons = this.adxRibbonMenuReview.Ribbons;
				this.FormatReviewedButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.FormatReviewedButton_OnClick);
				// 
				// FormatReadyButton
				// 
				this.FormatReadyButton.Caption = "Ready for Review";
				this.FormatReadyButton.Id = "adxRibbonButton_0cdaf2fe67c746f2aff67a0d76e2a760";
				this.FormatReadyButton.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.FormatReadyButton.Ribbons = this.adxRibbonMenuReview.Ribbons;
				this.FormatReadyButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.FormatReadyButton_OnClick);
				// 
				// FormatReworkButton
				// 
				this.FormatReworkButton.Caption = "Rework";
				this.FormatReworkButton.Id = "adxRibbonButton_d9994d7b5e7149c98e165ca7c594ad35";
				this.FormatReworkButton.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.FormatReworkButton.Ribbons = this.adxRibbonMenuReview.Ribbons;
				this.FormatReworkButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.FormatReworkButton_OnClick);
				// 
				// Queries
				// 
				this.Queries.Caption = "Workpaper Items";
				this.Queries.Controls.Add(this.QueryManagement);
                this.Queries.Controls.Add(this.adxRibbonSeparator1);
                this.Queries.Controls.Add(this.adxRibbonLabel1);
                this.Queries.Controls.Add(this.AddQuery);
				this.Queries.Controls.Add(this.ViewQueries);
				this.Queries.Id = "adxRibbonGroup_5315748803754fed9d0fad509c018bd7";
				this.Queries.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.Queries.Ribbons = this.adxBackstageView1.Ribbons;
				// 
				// QueryManagement
				// 
				this.QueryManagement.Caption = "Manage All";
				this.QueryManagement.Id = "adxRibbonButton_cb50be809c864c54a05a2bc792136e45";
				this.QueryManagement.Image = 3;
				this.QueryManagement.ImageList = this.imageList128x128;
				this.QueryManagement.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.QueryManagement.Ribbons = this.Queries.Ribbons;
                this.QueryManagement.Size = AddinExpress.MSO.ADXRibbonXControlSize.adxRibbonXControlSizeLarge;
                this.QueryManagement.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.QueryManagement_OnClick);
				// 
				// imageList128x128
				// 
				this.imageList128x128.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList128x128.ImageStream")));
				this.imageList128x128.TransparentColor = System.Drawing.Color.Transparent;
				this.imageList128x128.Images.SetKeyName(0, "Add-Reconciliation-Field.png");
				this.imageList128x128.Images.SetKeyName(1, "Add-Workpaper-Item.png");
				this.imageList128x128.Images.SetKeyName(2, "Configure-File-Source.png");
				this.imageList128x128.Images.SetKeyName(3, "Manage.png");
				this.imageList128x128.Images.SetKeyName(4, "Reference-Formula.png");
				this.imageList128x128.Images.SetKeyName(5, "Refresh-Trial-Balance.png");
				this.imageList128x128.Images.SetKeyName(6, "Reset-Workpapers.png");
				this.imageList128x128.Images.SetKeyName(7, "View-Workpaper-Items.png");
				this.imageList128x128.Images.SetKeyName(8, "Repair-Formula_128x128.png");
				this.imageList128x128.Images.SetKeyName(9, "Connect_File_A.png");
				this.imageList128x128.Images.SetKeyName(10, "Template_Edit.png");
				// 
				// adxRibbonSeparator1
				// 
				this.adxRibbonSeparator1.Id = "adxRibbonSeparator_845f4b3dfdb04a7498203b5e8947b46b";
				this.adxRibbonSeparator1.Ribbons = this.Queries.Ribbons;
				// 
				// adxRibbonLabel1
				// 
				this.adxRibbonLabel1.Caption = "Current Worksheet";
				this.adxRibbonLabel1.Id = "adxRibbonLabel_a17c71a5fdea40da8e4f11e5545c656d";
				this.adxRibbonLabel1.Ribbons = this.Queries.Ribbons;
				// 
				// AddQuery
				// 
				this.AddQuery.Caption = "Add Workpaper Item";
				this.AddQuery.Id = "adxRibbonButton_6544f12082a74c22a58086894ecd2a21";
				this.AddQuery.Image = 1;
				this.AddQuery.ImageList = this.imageList128x128;
				this.AddQuery.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.AddQuery.Ribbons = this.Queries.Ribbons;
				this.AddQuery.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.AddQuery_OnClick);
				// 
				// ViewQueries
				// 
				this.ViewQueries.Caption = "View Workpaper Items";
				this.ViewQueries.Id = "adxRibbonButton_9704d7ed9a9440668f24a4d7989d987f";
				this.ViewQueries.Image = 7;
				this.ViewQueries.ImageList = this.imageList128x128;
				this.ViewQueries.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.ViewQueries.Ribbons = this.Queries.Ribbons;
				this.ViewQueries.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.ViewQueries_OnClick);
				// 
				// IntegrationGroup
				// 
				this.IntegrationGroup.Caption = "Connections";
				this.IntegrationGroup.Controls.Add(this.RefreshData);
                this.IntegrationGroup.Controls.Add(this.SelectFile);
                this.IntegrationGroup.Id = "adxRibbonGroup_690c738578764a12ad04f65819d54877";
				this.IntegrationGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.IntegrationGroup.Ribbons = this.adxBackstageView1.Ribbons;
				// 
				// RefreshData
				// 
				this.RefreshData.Caption = "Refresh Trial Balance";
				this.RefreshData.Id = "adxRibbonButton_34e1d6ad42b641f19d918b73ddcd27ba";
				this.RefreshData.Image = 5;
				this.RefreshData.ImageList = this.imageList128x128;
				this.RefreshData.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.RefreshData.Ribbons = this.IntegrationGroup.Ribbons;
                this.RefreshData.ShowCaption = false;
                this.RefreshData.Size = AddinExpress.MSO.ADXRibbonXControlSize.adxRibbonXControlSizeLarge;
                this.RefreshData.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RefreshData_OnClick);
                // 
                // SelectFile
                // 
                this.SelectFile.Caption = "Connect File";
                this.SelectFile.Id = "adxRibbonButton_4f5c2f28e0564bd2828151b32255d902";
                this.SelectFile.Image = 9;
                this.SelectFile.ImageList = this.imageList128x128;
                this.SelectFile.ImageTransparentColor = System.Drawing.Color.Transparent;
                this.SelectFile.Ribbons = this.IntegrationGroup.Ribbons;
                this.SelectFile.Size = AddinExpress.MSO.ADXRibbonXControlSize.adxRibbonXControlSizeLarge;
                this.SelectFile.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SelectFile_OnClick);
                // 
                // ReconciliationGroup
                // 
                this.ReconciliationGroup.Caption = "Reconciliation";
                this.ReconciliationGroup.Controls.Add(this.AddReconciliationFieldButton);
                this.ReconciliationGroup.Controls.Add(this.ReferenceFormulaButton);
				this.ReconciliationGroup.Id = "adxRibbonGroup_a74ec21ec3c64af9b6a8999c3b4c72cb";
				this.ReconciliationGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.ReconciliationGroup.Ribbons = this.adxBackstageView1.Ribbons;
				// 
				// AddReconciliationFieldButton
				// 
				this.AddReconciliationFieldButton.Caption = "Add Reconciliation Field";
				this.AddReconciliationFieldButton.Id = "adxRibbonButton_965f502f723f40818bc9e1b1601be174";
				this.AddReconciliationFieldButton.Image = 0;
				this.AddReconciliationFieldButton.ImageList = this.imageList128x128;
				this.AddReconciliationFieldButton.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.AddReconciliationFieldButton.Ribbons = this.ReconciliationGroup.Ribbons;
				this.AddReconciliationFieldButton.OnClick += new 
					AddinExpress.MSO.ADXRibbonOnAction_EventHandler(
						this.AddReconciliationFieldButton_OnClick);
				// 
				// ReferenceFormulaButton
				// 
				this.ReferenceFormulaButton.Caption = "Reference Formula";
				this.ReferenceFormulaButton.Id = "adxRibbonButton_6a6561614c48479fba4251eebbb2a84e";
                this.ReferenceFormulaButton.Image = 4;
                this.ReferenceFormulaButton.ImageList = this.imageList128x128;
                this.ReferenceFormulaButton.ImageTransparentColor =
                    System.Drawing.Color.Transparent;
                this.ReferenceFormulaButton.Ribbons = this.ReconciliationGroup.Ribbons;
				this.ReferenceFormulaButton.OnClick += new AddinExpress.MSO.
					ADXRibbonOnAction_EventHandler(this.ReferenceFormulaButton_OnClick);
				// 
				// AdminGroup
				// 
				this.AdminGroup.Caption = "Admin";
				this.AdminGroup.Controls.Add(this.ResetWorkpaper);
				this.AdminGroup.Controls.Add(this.adxRibbonSeparator2);
				this.AdminGroup.Controls.Add(this.ResetAsStarter);
				this.AdminGroup.Controls.Add(this.ResetTemplate);
				this.AdminGroup.Id = "adxRibbonGroup_ed22afd3f2554df2a5c88edf945bdfaf";
				this.AdminGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.AdminGroup.Ribbons = this.adxBackstageView1.Ribbons;
				// 
				// ResetWorkpaper
				// 
				this.ResetWorkpaper.Caption = "Reset Workpaper";
				this.ResetWorkpaper.Id = "adxRibbonButton_c8c1bb2165104800b4d80680bb75b9d8";
				this.ResetWorkpaper.Image = 6;
				this.ResetWorkpaper.ImageList = this.imageList128x128;
				this.ResetWorkpaper.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.ResetWorkpaper.Ribbons = this.AdminGroup.Ribbons;
				this.ResetWorkpaper.ScreenTip = "Resets all workpaper items, status and information about the workpaper and creates a new online reference to this workpaper.";
				this.ResetWorkpaper.Size = AddinExpress.MSO.ADXRibbonXControlSize.adxRibbonXControlSizeLarge;
                this.ResetWorkpaper.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.ResetWorkpaper_OnClick);
				// 
				// adxRibbonSeparator2
				// 
				this.adxRibbonSeparator2.Id = "adxRibbonSeparator_df754da0ee214bd3af71624376197ea9";
				this.adxRibbonSeparator2.Ribbons = this.AdminGroup.Ribbons;
				// 
				// ResetAsStarter
				// 
				this.ResetAsStarter.Caption = "Reset as Starter";
				this.ResetAsStarter.Id = "adxRibbonButton_a882309b427447c183ab2e71bcf54022";
				this.ResetAsStarter.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.ResetAsStarter.Ribbons = this.AdminGroup.Ribbons;
				this.ResetAsStarter.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.ResetAsStarter_OnClick);
				// 
				// ResetTemplate
				// 
				this.ResetTemplate.Caption = "Reset Template";
				this.ResetTemplate.Id = "adxRibbonButton_4aa6c1fdc7194adcb4efbafe8cb0ae4d";
				this.ResetTemplate.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.ResetTemplate.Ribbons = this.AdminGroup.Ribbons;
				this.ResetTemplate.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.ResetTemplate_OnClick);
				// 
				// ToolsGroup
				// 
				this.ToolsGroup.Caption = "Tools";
				this.ToolsGroup.Controls.Add(this.GenerateIndexButton);
                this.ToolsGroup.Controls.Add(this.RepairFormula);
			    this.ToolsGroup.Controls.Add(this.TemplateEditMode);
                this.ToolsGroup.Id = "adxRibbonGroup_374fa18f8ded46d29f6ec09bdd86cbdb";
				this.ToolsGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.ToolsGroup.Ribbons = this.adxBackstageView1.Ribbons;
				// 
				// GenerateIndexButton
				// 
				this.GenerateIndexButton.Caption = "Generate Index";
				this.GenerateIndexButton.Id = "adxRibbonButton_a0b27f6470cc4874ad67a51c88648d9e";
				this.GenerateIndexButton.Image = 0;
				this.GenerateIndexButton.ImageList = this.imageList128x128;
				this.GenerateIndexButton.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.GenerateIndexButton.Ribbons = this.ToolsGroup.Ribbons;
				this.GenerateIndexButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.adxRibbonXControlSizeLarge;
				this.GenerateIndexButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.GenerateIndexButton_OnClick);
                // 
                // Fix formulas
                // 
                this.RepairFormula.Caption = "Repair Formulas";
                this.RepairFormula.Id = "adxRibbonButton_20fa4abfeac247aeb28a82f26ac501fd";
                this.RepairFormula.Image = 8;
                this.RepairFormula.ImageList = this.imageList128x128;
                this.RepairFormula.ImageTransparentColor = System.Drawing.Color.Transparent;
                this.RepairFormula.Ribbons = this.ToolsGroup.Ribbons;
                this.RepairFormula.Size = AddinExpress.MSO.ADXRibbonXControlSize.adxRibbonXControlSizeLarge;
                this.RepairFormula.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RepairFormula_OnClick);
                // 
                // Template edit mode button
                // 
			    this.TemplateEditMode.Caption = "Template Edit Mode";
			    this.TemplateEditMode.Id = "adxRibbonButton_83dc5973b4064341940a69cb45f55ac1";
			    this.TemplateEditMode.Image = 10;
			    this.TemplateEditMode.ImageList = this.imageList128x128;
			    this.TemplateEditMode.ImageTransparentColor = System.Drawing.Color.Transparent;
			    this.TemplateEditMode.Ribbons = this.ToolsGroup.Ribbons;
			    this.TemplateEditMode.Size = AddinExpress.MSO.ADXRibbonXControlSize.adxRibbonXControlSizeLarge;
			    this.TemplateEditMode.ToggleButton = true;
			    this.TemplateEditMode.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.TemplateEditMode_OnClick);
                // 
				// excelContextMenu
				// 
				this.excelContextMenu.CommandBarName = "Cell";
				this.excelContextMenu.CommandBarTag = "a9aaa329-714e-4664-82f4-3f558fcdf4b6";
				this.excelContextMenu.Controls.Add(this.ViewLedgerButton);
				this.excelContextMenu.Controls.Add(this.CreateWorkpaperItem);
				this.excelContextMenu.Controls.Add(this.PasteSmartLink);
				this.excelContextMenu.SupportedApp = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
				this.excelContextMenu.SupportedApps = ((AddinExpress.MSO.ADXOfficeHostApp)(AddinExpress.MSO.ADXOfficeHostApp.ohaExcel));
				this.excelContextMenu.Temporary = true;
				this.excelContextMenu.UpdateCounter = 17;
				// 
				// ViewLedgerButton
				// 
				this.ViewLedgerButton.Caption = "View General Ledger";
				this.ViewLedgerButton.ControlTag = "7a279c1e-52ce-4dbc-9bf4-b7243263b965";
				this.ViewLedgerButton.Image = 5;
				this.ViewLedgerButton.ImageList = this.imageList128x128;
				this.ViewLedgerButton.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.ViewLedgerButton.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
				this.ViewLedgerButton.Temporary = true;
				this.ViewLedgerButton.UpdateCounter = 16;
				this.ViewLedgerButton.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.ViewLedgerButton_Click);
				// 
				// CreateWorkpaperItem
				// 
				this.CreateWorkpaperItem.Caption = "Create Workpaper Item";
				this.CreateWorkpaperItem.ControlTag = "361a59e6-561a-4632-8c5e-97dece0c83a1";
				this.CreateWorkpaperItem.Image = 0;
				this.CreateWorkpaperItem.ImageList = this.imageList128x128;
				this.CreateWorkpaperItem.ImageTransparentColor = System.Drawing.Color.Transparent;
				this.CreateWorkpaperItem.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
				this.CreateWorkpaperItem.Temporary = true;
				this.CreateWorkpaperItem.UpdateCounter = 15;
				this.CreateWorkpaperItem.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.CreateWorkpaperItem_Click);
                // 
                // Paste SmartLink button
                // 
                this.PasteSmartLink.Caption = "Paste SmartLink";
                this.PasteSmartLink.ControlTag = "c34ac69c-c14c-4102-b317-80db59b2e5d6";
                this.PasteSmartLink.ImageTransparentColor = System.Drawing.Color.Transparent;
                this.PasteSmartLink.Temporary = true;
                this.PasteSmartLink.UpdateCounter = 8;
                this.PasteSmartLink.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.PasteSmartLink_Click);
                // 
                // adxExcelTaskPanesManager
                // 
                this.adxExcelTaskPanesManager.Items.Add(this.adxExcelTaskPanesCollectionItem);
                this.adxExcelTaskPanesManager.ADXInitialize += 
					new AddinExpress.XL.ADXInitializeEventHandler(
						this.adxExcelTaskPanesManager_ADXInitialize);
                this.adxExcelTaskPanesManager.SetOwner(this);
                // 
                // adxExcelTaskPanesCollectionItem
                // 
                this.adxExcelTaskPanesCollectionItem.AlwaysShowHeader = true;
                this.adxExcelTaskPanesCollectionItem.CloseButton = true;
                this.adxExcelTaskPanesCollectionItem.Position = AddinExpress.XL.ADXExcelTaskPanePosition.adxExcelTaskPanePositionRight;
                this.adxExcelTaskPanesCollectionItem.RestoreFromMinimizedState = true;
                this.adxExcelTaskPanesCollectionItem.Splitter = AddinExpress.XL.ADXExcelSplitter.adxExcelSplitterNone;
                this.adxExcelTaskPanesCollectionItem.TaskPaneClassName = "Workpapers.Next.MainItemPane";
                // 
                // PasteSmartLinkKeyboardShortcut
                // 
                this.PasteSmartLinkKeyboardShortcut.ShortcutText = "Ctrl+Shift+V";
                this.PasteSmartLinkKeyboardShortcut.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
                this.PasteSmartLinkKeyboardShortcut.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.PasteSmartLinkKeyboardShortcut_Action);
                // 
				// AddinModule
				// 
				this.AddinName = "GalsaLia Smart Workpapers";
                this.Description = " ";
                this.HandleShortcuts = true;
                this.SupportedApps = ((AddinExpress.MSO.ADXOfficeHostApp)(AddinExpress.MSO.ADXOfficeHostApp.ohaExcel));
                this.AddinInitialize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinInitialize);
                this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
                this.AddinBeginShutdown += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinBeginShutdown);
                this.OnError += new AddinExpress.MSO.ADXError_EventHandler(this.AddinModule_OnError);
                this.OnSendMessage += new AddinExpress.MSO.ADXSendMessage_EventHandler(this.AddinModule_OnSendMessage);
        }

        /// <summary>
        /// Creates the container lazily if it does not exist yet, so Add-in Express always receives
        /// a non-null container.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer()
        {
            return components ?? (components =
                       new System.ComponentModel.Container());
        }

        /// <summary>
        /// COM registration hook. It hands the type to the Add-in Express registration routine.
        /// </summary>
        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            ADXRegister(t);
        }

        /// <summary>
        /// COM unregistration hook. It mirrors AddinRegister through the Add-in Express
        /// unregistration routine.
        /// </summary>
        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            ADXUnregister(t);
        }

        #endregion

        /// <summary>
        /// Hides the base CurrentInstance with a typed view. It returns null if the running module
        /// is not an AddinModule. The handlers use it to reach ExcelApp.
        /// </summary>
        public static new AddinModule CurrentInstance
        {
            get
            {
                return ADXAddinModule.CurrentInstance as AddinModule;
            }
        }

        /// <summary>
        /// Returns null when the host object is not Excel's _Application. SupportedApps limits the
        /// module to Excel, and the handlers use the value without a null check.
        /// </summary>
        public _Application ExcelApp
        {
            get { return HostApplication as _Application; }
        }

        /// <summary>
        /// The first window activation not suppressed by IgnoreActivate sends _wmOff and clears
        /// _isFirstTime. The unload and reload cycle therefore starts once per session, and later
        /// activations only log.
        /// </summary>
        private void adxExcelEvents_WindowActivate(object sender, object hostObj, object window)
        {
            Log.Information("Window Activate Event");

            if (IgnoreActivate)
            {
                Log.Information("Window Activate Event - Ignored");
                return;
            }

            try
            {
                // Excel's UserControl is false when Excel was started by automation rather than by
                // the user, so the logged value is its negation.
                Log.Debug("LoadFormulasRoutine: Opened Programatically? {OpenedProgramatically}",
                    !CurrentInstance.ExcelApp.UserControl);

                if (_isFirstTime)
                {
                    Log.Debug("LoadFormulasRoutine: Start Process");
                    SendMessage(_wmOff, IntPtr.Zero, IntPtr.Zero);
                    _isFirstTime = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to process message send");
            }
        }

        /// <summary>
        /// Handles the two self-sent messages. For _wmOff it looks up the companion add-in by name
        /// and sets Installed to false. If the lookup finds nothing, it increments _iCounter and
        /// sends _wmOff again, giving at most 100 attempts; the call that raises the counter to 100
        /// logs that the add-in cannot be found. Each _wmOff pass then sends _wmOn. The _wmOn
        /// branch sets Installed to true and recalculates. A message with any other id only
        /// releases the references.
        /// </summary>
        private void AddinModule_OnSendMessage(object sender, ADXSendMessageEventArgs e)
        {
            // Both references are declared outside the try so that the finally block can hand them
            // to ReleaseCom on every path, including early failures.
            AddIns obj = null;
            AddIn workpapersAddin = null;

            try
            {
                obj = ExcelApp.AddIns;
                // get_Item throws when the name is not registered. On unload that means not found
                // yet, so the retry below runs; on load the error is recognised by its
                // "Invalid index" message in the catch below and is not logged.
                try
                {
                    workpapersAddin = obj.get_Item("GalsaLia Smart Workpapers Formulas");
                }
                catch (COMException ex) when (e.Message == _wmOff && ex.Message.Contains("Invalid index"))
                {
                }

                if (e.Message == _wmOff)
                {
                    Log.Debug("LoadFormulasRoutine: Unloading... attempt {Attempt}", _iCounter + 1);

                    if (workpapersAddin != null)
                    {
                        workpapersAddin.Installed = false;
                        Log.Debug("LoadFormulasRoutine: Unloaded");
                    }
                    else
                    {
                        // Worked count: the first call logs attempt 1 and raises the counter to 1,
                        // then resends. The call that logs attempt 100 raises the counter to 100,
                        // which stops the resends.
                        _iCounter++;

                        if (_iCounter < 100)
                        {
                            SendMessage(_wmOff, IntPtr.Zero, IntPtr.Zero);
                        }
                        else
                        {
                            Log.Debug("LoadFormulasRoutine: Cannot get the add-in");
                        }
                    }

                    // This is sent after every _wmOff pass, including passes that only scheduled
                    // another lookup. A load attempt therefore follows each unload attempt.
                    SendMessage(_wmOn, IntPtr.Zero, IntPtr.Zero);
                }
                else if (e.Message == _wmOn)
                {
                    Log.Information("LoadFormulasRoutine: Loading...");

                    // Setting Installed to true makes Excel load the add-in again. The Calculate
                    // that follows makes formulas using its functions recompute.
                    workpapersAddin.Installed = true;

                    Log.Information("LoadFormulasRoutine: Loaded Successfully");

                    UserActions.Calculate(CurrentInstance.ExcelApp, nameof(AddinModule_OnSendMessage));
                }
            }
            catch (Exception ex)
            {
                // A failed lookup surfaces as a COMException whose message contains "Invalid
                // index". Such errors are not logged for either message; all other errors are.
                if (!ex.Message.Contains("Invalid index"))
                {
                    Log.Error(ex, "Failed to process message send");
                }
            }
            finally
            {
                ReleaseCom(ref workpapersAddin, "addin", true);
                ReleaseCom(ref obj, "addins", true);
            }
        }

        /// <summary>
        /// This is async void, so Excel does not wait for it and the config is assigned after the
        /// event has returned. EnsureSynchronisationContextExists runs before the await, so the
        /// code after the await resumes through that context rather than on a thread-pool thread.
        /// </summary>
        private async void adxExcelEvents_WorkbookOpen(object sender, object hostObj)
        {
            if (IgnoreActivate)
            {
                return;
            }

            Log.Debug("Workbook Open Event");

            Workbook openingWorkbook = (Workbook)hostObj;

            Log.Debug("Opening workbook: {openingWorkbookFullName}", openingWorkbook);

            AppState.EnsureSynchronisationContextExists();

            await AppState.AssignActiveWorkbookConfig();

            Log.Debug("Workbook Open Event - Success");
        }

        private void adxExcelEvents_ProtectedViewWindowOpen(object sender, object protectedViewWindow)
        {
            Log.Debug("ProtectedViewWindowOpen Event");
        }

        private void adxExcelEvents_ProtectedViewWindowBeforeEdit(object sender, object protectedViewWindow)
        {
            Log.Debug("ProtectedViewWindowBeforeEdit Event");
        }

        /// <summary>
        /// Runs after each Excel calculation finishes. Like the activation events, it reassigns the
        /// active workbook config unless IgnoreActivate is set.
        /// </summary>
        private async void adxExcelEvents_AfterCalculate(object sender, object hostObj)
        {
            Log.Debug("AfterCalculate Event");

            if (IgnoreActivate)
            {
                return;
            }

            AppState.EnsureSynchronisationContextExists();

            await AppState.AssignActiveWorkbookConfig();

            Log.Debug("AfterCalculate Event - Success");
        }

        /// <summary>
        /// The AppDomain handler is attached only after startup completes. Exceptions raised
        /// earlier in startup do not reach CurrentDomain_UnhandledException.
        /// </summary>
        private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
            Log.Debug("Addin Startup Complete Event");

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            Log.Debug("Addin Startup Complete Event - Success");
        }

        /// <summary>
        /// Logs any unhandled exception in the domain. A message box appears only when the thrown
        /// object is an Exception. Any other object is logged with a null exception argument.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;

            Log.Error(e.ExceptionObject as Exception, "Unhandled Exception.");

            if (ex != null)
            {
                MessageBox.Show("Unhandled Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Removes the closing workbook's config from AppState and reports a session close for it.
        /// It also hides the task pane if the pane is showing. The handler never sets Cancel.
        /// </summary>
        private void adxExcelEvents_WorkbookBeforeClose(object sender, ADXHostBeforeActionEventArgs e)
        {
            Log.Debug("Workbook Before Close Event");

            var closingWorkbook = (Workbook)e.HostObject;

            Log.Debug("Closing workbook: {closingWorkbookFullName}", closingWorkbook.FullName);

            var config = AppState.RemoveWorkbookConfig(closingWorkbook);

            if (config != null && config.Id != Guid.Empty)
            {
                // The returned task is not awaited, so the close goes ahead without waiting for
                // the report.
                UsageReporting.ReportAsync(new SessionCloseEvent(config));
            }

            var pane = GetMainItemPane();

            if (pane != null && pane.Visible)
            {
                pane.HidePanel();
            }

            Log.Debug("Workbook Before Close Event - Success");
        }

        private void AddinModule_AddinBeginShutdown(object sender, EventArgs e)
        {
            Log.Debug("Shut down addin module");

            // A pending update is installed first. If that throws, the forced collection below is
            // skipped, the error is logged as a warning, and shutdown continues.
            try
            {
                // If there are any pending updates, we can action those now that the Excel app is closed.
                AppState.InstallUpdate();

                // Forces a full collection and then waits for finalizers, so wrappers that are no
                // longer referenced are finalised before the host finishes shutting down.
                Log.Debug($"{nameof(AddinModule_AddinBeginShutdown)} GC.Collect...");
                GC.Collect();

                Log.Debug($"{nameof(AddinModule_AddinBeginShutdown)} GC.WaitForPendingFinalizers...");
                GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Error whilst shutting down");
            }

            Log.Debug($"{nameof(AddinModule_AddinBeginShutdown)} done");
        }

        /// <summary>
        /// Reassigns the active workbook config on every sheet switch, whether or not
        /// IgnoreActivate is set.
        /// </summary>
        private async void adxExcelEvents_SheetActivate(object sender, object hostObj)
        {
            Log.Debug("Sheet Activate Event");
            AppState.EnsureSynchronisationContextExists();
            await AppState.AssignActiveWorkbookConfig();
            Log.Debug("Sheet Activate Event - Success");
        }

        /// <summary>
        /// Unlike WorkbookOpen, a failure to assign the config is caught and logged here. The
        /// success message is logged afterwards even when that failure occurred.
        /// </summary>
        private async void adxExcelEvents_WorkbookActivate(object sender, object hostObj)
        {
            Log.Debug("Workbook Activate Event");

            if (IgnoreActivate)
            {
                Log.Information("Workbook Activate Event - Ignored");
                return;
            }

            try
            {
                AppState.EnsureSynchronisationContextExists();
                await AppState.AssignActiveWorkbookConfig();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Workbook Activate Event - Failure");
            }

            Log.Debug("Workbook Activate Event - Success");
        }

        /// <summary>
        /// Rebuilds the backstage tab's state each time it opens. It sets the selected connection
        /// type from the useCloud setting, the version caption, the auto-update caption, whether
        /// settings are visible, and the user details block.
        /// </summary>
        private void adxBackstageView1_OnShow(object sender, object context)
        {
            // The value "false" selects index 1 (localCheck). Any other value selects index 0
            // (cloudCheck).
            connectionTypeGroup.AsBackstageRadioGroup.SelectedItemIndex = AppState.Settings.AppSettings.Settings["useCloud"].Value == "false" ? 1 : 0;
            versionLabel.Caption = "Version: " + AppState.BuildType + " "
                                        + Utils.GetAllFileVersionInfo(Assembly.GetExecutingAssembly().Location);

            autoUpdateLabel.Caption = AppState.RunAutoUpdate ?
                "This version is configured to auto update" :
                "This version is not configured to auto update";

            // Only some users can edit settings
            SetSettingsVisibility(AppState.CanEditSettings);


            // If have anything product related, show users details
            if (AppState.ApplicationType.Mode != Mode.None && !AppState.IsIxdavels)
            {
                // This shows both the Login and Logout buttons. The licensing branch below then
                // hides one of them.
                SetUserDetailsVisibility(true);

                if (AppState.LicensingService.IsLicensed)
                {
                    UsernameLabel.Caption = AppState.LicensingService.UserDisplay;
                    FirmLabel.Caption = AppState.LicensingService.Firm;

                    LoginButton.Visible = false;
                    LogoutButton.Visible = true;
                }
                else
                {
                    // A user who is logged in but not licensed sees "User not licensed". Anyone
                    // else sees "Not logged in". This matches the false branch of
                    // UpdateLoginButton.
                    UsernameLabel.Caption = AppState.LicensingService.LoggedIn ? "User not licensed" : "Not logged in";
                    FirmLabel.Caption = "";

                    LoginButton.Visible = true;
                    LogoutButton.Visible = false;
                }
            }
            else
            {
                SetUserDetailsVisibility(false);
            }
        }

        /// <summary>
        /// Applies one flag to the group and its four children. Callers that need only one button
        /// visible must adjust LoginButton or LogoutButton afterwards.
        /// </summary>
        private void SetUserDetailsVisibility(bool visible)
        {
            UserDetails.Visible = visible;
            UsernameLabel.Visible = visible;
            FirmLabel.Visible = visible;
            LoginButton.Visible = visible;
            LogoutButton.Visible = visible;
        }

        /// <summary>
        /// Shows or hides the Settings group together with its connection type radio group.
        /// </summary>
        private void SetSettingsVisibility(bool visible)
        {
            adxBackstageGroup1.Visible = visible;
            connectionTypeGroup.Visible = visible;
        }

        /// <summary>
        /// Saves the chosen connection type with ConfigurationSaveMode.Full and discards the
        /// worksheet repository. It then logs in again and, only if login succeeds, re-initialises
        /// the template house. A failure at any step is logged. A setting already saved stays
        /// saved.
        /// </summary>
        private async void connectionTypeGroup_OnChange(object sender, IRibbonControl control, string text)
        {
            try
            {
                // Make sure there is an existing SynchronizationContext
                AppState.EnsureSynchronisationContextExists();

                // Index 0 is cloudCheck, so choosing it stores "true" and choosing localCheck
                // stores "false".
                var useCloud = connectionTypeGroup.AsBackstageRadioGroup.SelectedItemIndex == 0;
                AppState.Settings.AppSettings.Settings["useCloud"].Value = useCloud ? "true" : "false";
                AppState.Settings.Save(ConfigurationSaveMode.Full);

                // Reset worksheet repository so it can be refreshed
                AppState.ResetWorksheetRepository();

                // Login
                if (await AppState.Login(false))
                {
                    // Re-initialise template house so it can the new option
                    await AppState.WorksheetRepository.TemplateHouse().Initialise();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to change Cloud vs Local setting: " + ex.Message);
            }
        }

        /// <summary>
        /// Stores the given text as the localPath setting and saves the full configuration.
        /// </summary>
        private void localPathEdit_OnChange(object sender, IRibbonControl control, string text)
        {
            AppState.Settings.AppSettings.Settings["localPath"].Value = text;
            AppState.Settings.Save(ConfigurationSaveMode.Full);
        }

        /// <summary>
        /// The logger is bootstrapped before the first Log call in this handler. The splitter is
        /// switched at run time from the designer's None to Standard. The file version of the
        /// assembly holding ConnectionService is logged together with the Add-in Express assembly
        /// name.
        /// </summary>
        private void AddinModule_AddinInitialize(object sender, EventArgs e)
        {
            LogBootstrapper.Bootstrap();

            Log.Debug("DALDENO Addin initialised");

            adxExcelTaskPanesCollectionItem.Splitter = AddinExpress.XL.ADXExcelSplitter.adxExcelSplitterStandard;

            Log.Information("Version {Assembly}. Add-in Express Assembly Version {AdxAssembly}",
                FileVersionInfo.GetVersionInfo(typeof(ConnectionService).Assembly.Location).FileVersion,
                typeof(ADXExcelTaskPane).Assembly.GetName());
        }

        /// <summary>
        /// Bound to both Ctrl+Shift+Z and Ctrl+Shift+B. It activates the sheet named "Index" in the
        /// active workbook and does nothing when GetSheetFromName returns null. The return inside
        /// the try still runs the finally, so both references are released.
        /// </summary>
        private void adxKeyboardShortcut1_Action(object sender)
        {
            var workbook = ExcelApp.ActiveWorkbook;
            Worksheet sheet = SheetUtils.GetSheetFromName(workbook, "Index", false);

            try
            {
                if (sheet == null)
                {
                    return;
                }

                sheet.Activate();
            }
            finally
            {
                ReleaseCom(ref sheet, "sheet", false);
                ReleaseCom(ref workbook, "activeWorkbook", true);
            }
        }

        /// <summary>
        /// Pastes into the active cell, doing the same work as PasteSmartLink_Click.
        /// </summary>
        private void PasteSmartLinkKeyboardShortcut_Action(object sender)
        {
            UserActions.PasteSmartLink(CurrentInstance.ExcelApp.ActiveCell);
        }

        /// <summary>
        /// Sets the visibility of groups and buttons from the application type and the AppState
        /// flags. Example: Mode TrialBalance with a product other than None or ActiveLedger, cloud
        /// on and settings not editable. This shows Status, ManageGroup, Workpaper Items,
        /// Connections and both reconciliation buttons, and an Admin group holding only Reset
        /// Workpaper. Generate Index stays hidden because the mode is not Index. If a setter
        /// throws, the error is logged and the settings already made stay applied.
        /// </summary>
        public void UpdateRibbon(ApplicationType type)
        {
            var tabEnabled = type.ProductType != ProductType.None;
            try
            {
                StatusGroup.Visible = tabEnabled && AppState.UseCloud;
                ManageGroup.Visible = true;
                Queries.Visible = tabEnabled;
                IntegrationGroup.Visible = type.Mode == Mode.TrialBalance && type.ProductType != ProductType.ActiveLedger;
                AddReconciliationFieldButton.Visible = true;
                ReferenceFormulaButton.Visible = type.Mode == Mode.TrialBalance;
                ResetWorkpaper.Visible = tabEnabled && AppState.UseCloud;
                ResetAsStarter.Visible = tabEnabled && AppState.CanEditSettings;
                ResetTemplate.Visible = AppState.CanEditSettings;

                // This is computed after the three button settings, so the Admin group is hidden
                // exactly when all three buttons are hidden.
                AdminGroup.Visible = ResetAsStarter.Visible || ResetTemplate.Visible || ResetWorkpaper.Visible;
                GenerateIndexButton.Visible = tabEnabled && type.Mode == Mode.Index;

                CreateWorkpaperItem.Visible = AppState.UseCloud;
                ViewLedgerButton.Visible = AppState.UseCloud && type.Mode == Mode.TrialBalance && type.ProductType != ProductType.ActiveLedger;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to make ribbon tab visible");
            }
        }

        /// <summary>
        /// A null status shows "Please select". Otherwise the caption is the description text that
        /// GetDescription returns for the status value.
        /// </summary>
        public void RefreshDisplayedStatus()
        {
            var status = AppState.WorkbookStatus;

            Status.Caption = !status.HasValue ? "Please select" : status.GetDescription();
        }

        /// <summary>
        /// Puts the backstage user block into the logged-out state. LogoutButton_OnClick calls it
        /// after the logout has been awaited.
        /// </summary>
        public void UpdateLogoutButton()
        {
            UsernameLabel.Caption = "Not logged in";
            FirmLabel.Caption = "";

            LoginButton.Visible = true;
            LogoutButton.Visible = false;
        }

        private async void LogoutButton_OnClick(object sender, IRibbonControl control)
        {
            await AppState.LicensingService.Logout(false);
            UpdateLogoutButton();
        }

        /// <summary>
        /// True shows the user and firm names with only Logout visible. False tells a logged-in but
        /// unlicensed user apart from one who is not logged in, and offers Login.
        /// </summary>
        public void UpdateLoginButton(bool isSuccess)
        {
            if (isSuccess)
            {
                UsernameLabel.Caption = AppState.LicensingService.UserDisplay;
                FirmLabel.Caption = AppState.LicensingService.Firm;
                LoginButton.Visible = false;
                LogoutButton.Visible = true;
            }
            else
            {
                UsernameLabel.Caption = AppState.LicensingService.LoggedIn ? "User not licensed" : "Not logged in";
                FirmLabel.Caption = "";
                LoginButton.Visible = true;
                LogoutButton.Visible = false;
            }
        }

        /// <summary>
        /// The result of Login(false) drives the captions and buttons through UpdateLoginButton.
        /// </summary>
        private async void LoginButton_OnClick(object sender, IRibbonControl control)
        {
            AppState.EnsureSynchronisationContextExists();
            UpdateLoginButton(await AppState.Login(false));
        }

        /// <summary>
        /// Opens the file-source configuration. The Go_ConfigureFileSource hyperlink action makes
        /// the same call.
        /// </summary>
        private async void SelectFile_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            await UserActions.ConfigureFileSource();
        }

        /// <summary>
        /// Errors from the refresh are passed to the Show extension instead of only being logged.
        /// </summary>
        private async void RefreshData_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                AppState.EnsureSynchronisationContextExists();
                await UserActions.RefreshTrialBalance();
            }
            catch (Exception ex)
            {
                ex.Show();
            }
        }

		private async void AddReconciliationFieldButton_OnClick(
			object sender, IRibbonControl control, bool pressed)
		{
            AppState.EnsureSynchronisationContextExists();
            await UserActions.AddReconciliationField();
		}

		private async void ReferenceFormulaButton_OnClick(object sender, IRibbonControl control, bool pressed)
		{
			// Make sure there is an existing SynchronizationContext
		    AppState.EnsureSynchronisationContextExists();

		    await UserActions.AddReferenceFormula();
		}

        /// <summary>
        /// Opens item management for the whole active workbook with a null second argument. The
        /// workbook reference goes to ReleaseCom whether or not an error was shown.
        /// </summary>
        private void QueryManagement_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Workbook workbook = CurrentInstance.ExcelApp.ActiveWorkbook;

            try
            {
                UserActions.ManageWorkpaperItems(workbook, null);
            }
            catch (Exception ex)
            {
                ex.Show();
            }
            finally
            {
                ReleaseCom(ref workbook, "activeWorkbook", true);
            }
        }

        /// <summary>
        /// Passes the active workbook to WorkpaperService. Errors are passed to Show, and the
        /// reference is always handed to ReleaseCom.
        /// </summary>
        private void ResetWorkpaper_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            Workbook workbook = CurrentInstance.ExcelApp.ActiveWorkbook;

            try
            {
                WorkpaperService.ResetWorkpaperId(workbook);
            }
            catch (Exception ex)
            {
                ex.Show();
            }
            finally
            {
                ReleaseCom(ref workbook, "activeWorkbook", true);
            }
        }

        /// <summary>
        /// The seven status buttons each pass one WorkpaperStatus value to SetWorkpaperStatus, in
        /// the same order as the Status menu.
        /// </summary>
        private async void SetCreated_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            await SetWorkpaperStatus(WorkpaperStatus.Created);
        }

        private async void SetInProgress_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            await SetWorkpaperStatus(WorkpaperStatus.InProgress);
        }

        private async void SetClientQuery_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            await SetWorkpaperStatus(WorkpaperStatus.ClientQuery);
        }

        private async void SetReadyForReview_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            await SetWorkpaperStatus(WorkpaperStatus.ReadyForReview);
        }

        private async void SetReview_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            await SetWorkpaperStatus(WorkpaperStatus.Review);
        }

        private async void SetFinalReview_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            await SetWorkpaperStatus(WorkpaperStatus.FinalReview);
        }

        private async void SetComplete_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            await SetWorkpaperStatus(WorkpaperStatus.Complete);
        }

        /// <summary>
        /// Shared by the status buttons. It sets the status on the active workbook, shows any
        /// error, and always hands the workbook reference to ReleaseCom. It returns Task so each
        /// button handler can await it.
        /// </summary>
        private async Task SetWorkpaperStatus(WorkpaperStatus status)
        {
            // Make sure there is an existing SynchronizationContext
            AppState.EnsureSynchronisationContextExists();

            Workbook activeWorkbook = CurrentInstance.ExcelApp.ActiveWorkbook;
            try
            {
                await UserActions.SetStatus(activeWorkbook, status);
            }
            catch (Exception ex)
            {
                ex.Show();
            }
            finally
            {
                ReleaseCom(ref activeWorkbook, "activeWorkbook", true);
            }
        }

        /// <summary>
        /// ActiveSheet can be a chart or another kind of sheet. Only a Worksheet gets a new item;
        /// any other sheet type is ignored without a message.
        /// </summary>
        private async void AddQuery_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Make sure there is an existing SynchronizationContext
            AppState.EnsureSynchronisationContextExists();
            object activeSheet = CurrentInstance.ExcelApp.ActiveSheet;
            try
            {
                if (activeSheet is Worksheet sheetToActOn)
                {
                    await UserActions.CreateWorkpaperItem(sheetToActOn);
                }
            }
            catch (Exception ex)
            {
                ex.Show();
            }
            finally
            {
                ReleaseCom(ref activeSheet, "activeSheet", true);
            }
        }

        /// <summary>
        /// Context-menu action that opens the general ledger view. It is shown only in cloud,
        /// trial-balance mode for products other than ActiveLedger.
        /// </summary>
        private async void ViewLedgerButton_Click(object sender)
        {
            // Make sure there is an existing SynchronizationContext
            AppState.EnsureSynchronisationContextExists();
            await UserActions.ViewLedger();
        }

        /// <summary>
        /// This context-menu version creates the item from the active cell. The ribbon's Add
        /// Workpaper Item passes the active worksheet instead.
        /// </summary>
        private async void CreateWorkpaperItem_Click(object sender)
        {
            // Make sure there is an existing SynchronizationContext
            AppState.EnsureSynchronisationContextExists();
            await UserActions.CreateWorkpaperItem(CurrentInstance.ExcelApp.ActiveCell);
        }

        /// <summary>
        /// This handler is synchronous, but it still makes sure a synchronisation context exists
        /// before pasting into the active cell.
        /// </summary>
        private void PasteSmartLink_Click(object sender)
        {
            AppState.EnsureSynchronisationContextExists();
            UserActions.PasteSmartLink(CurrentInstance.ExcelApp.ActiveCell);
        }

        /// <summary>
        /// Delegates entirely to UserActions. The button is visible only when settings are editable
        /// and a product is set.
        /// </summary>
        private void ResetAsStarter_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            UserActions.ResetAsStarter();
        }

        private void ResetTemplate_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            UserActions.ResetTemplate();
        }

        /// <summary>
        /// Opens item management for the active worksheet. When the active sheet is not a
        /// Worksheet, the as cast yields null and null is passed on.
        /// </summary>
        private void ViewQueries_OnClick(
            object sender, IRibbonControl control, bool pressed)
        {
            var activeSheet = CurrentInstance.ExcelApp.ActiveSheet as Worksheet;
            try
            {
                UserActions.ManageWorkpaperItems(activeSheet);
            }
            finally
            {
                ReleaseCom(ref activeSheet, "activeSheet", true);
            }
        }

        /// <summary>
        /// Logs every Add-in Express error and marks it as handled, which replaces the library's
        /// own handling of it.
        /// </summary>
        private void AddinModule_OnError(ADXErrorEventArgs e)
        {
            Log.Error(e.ADXError, "Unhandled error from Addin Express");
            e.Handled = true;
        }

        /// <summary>
        /// Recalculates Excel first and then re-registers the add-ins.
        /// </summary>
        private void RepairFormula_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            UserActions.Calculate(CurrentInstance.ExcelApp, nameof(RepairFormula_OnClick));
            UserActions.ReregisterAddins();
        }

        /// <summary>
        /// Acts only when the selection is a Range. A selected shape or chart makes Selection
        /// another type, and nothing happens. The three format buttons differ only in the format
        /// name they pass.
        /// </summary>
        private void FormatReviewedButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (CurrentInstance.ExcelApp.Selection is Range range)
            {
                UserActions.FormatCellAs(range, "Reviewed");
            }
        }

        private void FormatReadyButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (CurrentInstance.ExcelApp.Selection is Range range)
            {
                UserActions.FormatCellAs(range, "Ready");
            }
        }

        private void FormatReworkButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (CurrentInstance.ExcelApp.Selection is Range range)
            {
                UserActions.FormatCellAs(range, "Rework");
            }
        }

		private async void GenerateIndexButton_OnClick(object sender, IRibbonControl control, bool pressed)
		{
			AppState.EnsureSynchronisationContextExists();
			await UserActions.GenerateIndex();
		}

        /// <summary>
        /// Returns null when no pane instance exists yet or when the instance is not a
        /// MainItemPane.
        /// </summary>
        public MainItemPane GetMainItemPane()
        {
            return adxExcelTaskPanesCollectionItem.TaskPaneInstance as MainItemPane;
        }

        /// <summary>
        /// When a ReconcileTo cell on the Index sheet is selected, rebuilds that cell's data
        /// validation as an in-cell dropdown. The dropdown lists the reconciliation names found on
        /// the worksheet the row's record refers to. A failure in the mode check ends the handler
        /// silently; other failures are logged.
        /// </summary>
        private void adxExcelEvents_SheetSelectionChange(object sender, object sheetx, object range)
        {
            try
            {
                if (AppState.ApplicationType.Mode == Mode.None)
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            Microsoft.Office.Interop.Excel.Worksheet targetWorksheet = null;

            try
            {
                Range target = range as Range;

                if (target != null)
                {
                    targetWorksheet = target.Worksheet;
                }
                
                // The reconciliation dropdown is built only for the Index sheet, and only when the
                // selected cell is in the "ReconcileTo" column of a valid reconciliation record.
                if (target != null && targetWorksheet.Name == "Index")
                {
                    string property;

                    using (WorkpaperRecordRepository repo = new WorkpaperRecordRepository(targetWorksheet))
                    {
                        property = repo.PropertySelected(target);

                        if (new[] { "ReconcileTo" }.Any(c => c == property))
                        {
                            WorkpaperRecord record = repo.ReadFromRow(target.Row);

                            // Only a valid record whose type maps to a worksheet reference has a
                            // sheet to read names from.
                            if (record.IsValid && record.WPType.GetRefFromType() == ReferenceType.Worksheet)
                            {
                                Microsoft.Office.Interop.Excel.Worksheet sheet = null;
                                try
                                {
                                    // If its reconcile to we need to show options for reconciling
                                    // Check if reconciliation names is populated on the source reconciliation
                                    if (property == "ReconcileTo")
                                    {
                                        sheet = SheetUtils.GetSheetFromId(repo.GetWorkbook(), record.Ref);

                                        if (sheet == null)
                                        {
                                            // Returning here still runs the enclosing finally
                                            // blocks, so sheet and targetWorksheet are both
                                            // released.
                                            Log.Error("Failed to set reconciliation field validation for record {Record}", record.Ref);
                                            return;
                                        }

                                        var fields = SheetUtils.GetReconcileNamesFromSheet(sheet);

                                        Microsoft.Office.Interop.Excel.Validation validation = null;
                                        try
                                        {
                                            validation = target.Validation;

                                            // Clear existing validation
                                            validation.Delete();

                                            // The old rule has already been deleted, so when the
                                            // sheet has no names the cell is left with no
                                            // validation at all. Example: names Cash and Bank give
                                            // the list source "Cash,Bank". The warning alert style
                                            // still lets the user confirm a value outside the
                                            // list.
                                            if (fields.Any())
                                            {
                                                // Apply settings to target row
                                                validation.Add(XlDVType.xlValidateList,
                                                    XlDVAlertStyle.xlValidAlertWarning,
                                                    XlFormatConditionOperator.xlBetween,
                                                    string.Join(",", fields));
                                                validation.IgnoreBlank = true;
                                                validation.InCellDropdown = true;
                                            }
                                        }
                                        finally
                                        {
                                            ReleaseCom(ref validation, "validation", true);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.Error(ex, "Unhandled error from Sheet Selection change");
                                }
                                finally
                                {
                                    ReleaseCom(ref sheet, "sheet", true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error whilst processing selection change");
            }
            finally
            {
                ReleaseCom(ref targetWorksheet, "targetWorksheet", true);
            }
        }

        /// <summary>
        /// Gives double-clicks on template cells their actions. On the Index sheet it adds or
        /// deletes workpapers, follows links, opens help or starts the opening-balance inserts. On
        /// other sheets, the Tm_Index cell jumps to the index. e.Cancel is set before any await,
        /// because the event returns to Excel at the first await and a later assignment would have
        /// no effect.
        /// </summary>
        private async void adxExcelEvents_SheetBeforeDoubleClick(object sender, ADXExcelSheetBeforeEventArgs e)
        {
            Log.Debug("BeforeDoubleClick: Processing before double click event");

            // Processing continues when a product mode is set, or in template edit mode even when
            // no mode is set.
            if (AppState.ApplicationType.Mode == Mode.None && !AppState.TemplateEditMode)
            {
                Log.Debug("BeforeDoubleClick: Ignoring as no relevant product");
                return;
            }

            var range = e.Range as Range;
            if (range == null)
            {
                Log.Debug("BeforeDoubleClick: Range is null, exiting.");
                return;
            }

            AppState.EnsureSynchronisationContextExists();

            Range cells = range.Cells;
            Range cellRangeClicked = null;

            Worksheet tempRangeWorksheet = null;
            Workbook workbook = null;
            try
            {
                // We're only wanting to process events when the user clicks one cell, so ensure
                // the count is 1
                if (!(cells[1, 1] is Range singleCellClicked))
                {
                    return;
                }

                // cells[1,1] is the top-left cell of the clicked range. The value and column
                // checks below read that cell even when the range holds more than one cell.
                cellRangeClicked = singleCellClicked;

                tempRangeWorksheet = range.Worksheet;

                if (tempRangeWorksheet.Name == "Index")
                {
                    using (var repo = new WorkpaperRecordRepository(tempRangeWorksheet))
                    {
                        workbook = tempRangeWorksheet.Parent as Workbook;

                        // get_Value gives null for an empty cell and a boxed number for a numeric
                        // one, so both leave value null. The "add workpaper" test ignores letter
                        // case, applies only in columns 3 or 5, and runs before the single-cell
                        // check.
                        string value = cellRangeClicked.get_Value() as string;
                        // Allow adding of new item by double click
                        if ((cellRangeClicked.Column == 3 || cellRangeClicked.Column == 5) && !string.IsNullOrEmpty(value) && value.ToLower() == "add workpaper")
                        {
                            e.Cancel = true;
                            await UserActions.AddWorkpaper(cellRangeClicked);
                            return;
                        }

                        // All subsequent options are performed on the name column. Exit if it is not selected

                        if (range.Count > 1)
                        {
                            // From here on, only a single-cell range goes further.
                            return;
                        }

                        // Allow deleting by double click if its Q
                        if (value == "Q")
                        {
                            e.Cancel = true;
                            await UserActions.DeleteWorkpaper(range);
                            return;
                        }

                        // Process based on options in the non hidden cells
                        int? c = RangeUtils.GetColumnInt(RangeUtils.GetColumnInfo(tempRangeWorksheet), "Links");

                        // c is null when no Links column is found. Comparing an int with null
                        // gives false, so no link is followed in that case. A cell reading "Add"
                        // in the Links column also falls through.
                        if (cellRangeClicked.Column == c && value != "Add")
                        {
                            Log.Debug("BeforeDoubleClick: Executing code to follow hyperlink");
                            e.Cancel = true;
                            await UserActions.FollowHyperlink(range);
                            return;
                        }

                        Range helpRange = RangeUtils.GetNamedRange(tempRangeWorksheet, "Tm_Help");

                        // Tm_Help is looked up on this sheet, while Tm_OpeningBalances is looked
                        // up on the workbook. Both are matched by comparing the strings that
                        // GetAddress returns.
                        if (helpRange != null && cellRangeClicked.GetAddress() == helpRange.GetAddress())
                        {
                            e.Cancel = true;
                            UserActions.Help();
                            return;
                        }

                        Range obRange = RangeUtils.GetNamedRange(workbook, "Tm_OpeningBalances");
                        if (obRange != null && cellRangeClicked.GetAddress() == obRange.GetAddress())
                        {
                            e.Cancel = true;
                            await UserActions.StartAutoInserts(false);
                            return;
                        }

                        Log.Debug(
                            "BeforeDoubleClick: unable to find relevant action in the index for this range");
                    }
                }
                else
                {
                    // On any other sheet, only that sheet's own Tm_Index cell starts a jump to the
                    // index.
                    Range indexRange = RangeUtils.GetNamedRange(tempRangeWorksheet, "Tm_Index");

                    if (indexRange != null && cellRangeClicked.GetAddress() == indexRange.GetAddress())
                    {
                        e.Cancel = true;
                        UserActions.GoToIndex(cellRangeClicked);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error executing double click event");
            }
            finally
            {
                // Any of these references may still be null here when an early return was taken.
                ReleaseCom(ref workbook, nameof(workbook), true);
                ReleaseCom(ref cellRangeClicked, nameof(cellRangeClicked), true);
                ReleaseCom(ref tempRangeWorksheet, nameof(tempRangeWorksheet), true);
                ReleaseCom(ref cells, nameof(cells), true);
            }
        }

        /// <summary>
        /// Reacts to edits in three places. On the Index sheet it handles four tracked columns. On
        /// the Home sheet it handles the PeriodEndDate, Cl_Name and Cl_Code cells. On any other
        /// sheet it handles a sheet-level Tm_Status cell.
        /// </summary>
        private async void adxExcelEvents_SheetChange(object sender, object sheet, object range)
        {
            if (AppState.ApplicationType.Mode == Mode.None)
            {
                return;
            }

            var r = range as Range;
            if (r == null)
            {
                return;
            }

            var s = sheet as Worksheet;
            if (s == null)
            {
                return;
            }

            AppState.EnsureSynchronisationContextExists();

            Worksheet sheetToUpdate = null;
            try
            {
                if (s.Name == "Index")
                {
                    using (var repo = new WorkpaperRecordRepository(s))
                    {
                        var property = repo.PropertySelected(r);

                        // property holds the column name that PropertySelected reports for the
                        // edited range. Edits in any column other than these four are ignored.
                        if (new[] {
                            "Status",
                            "GL Code",
                            "Sub Acc",
                            "ReconcileTo"
                            }.Any(c => c == property))
                        {
                            var record = repo.ReadFromRow(r.Row);

                            if (record.IsValid)
                            {
                                switch (property)
                                {
                                    case "Status":
                                        // The cell's text is passed to the record. A non-text
                                        // value arrives as null through the as cast.
                                        await record.UpdateStatus(repo, r.get_Value() as string);
                                        break;
                                    case "GL Code":
                                        // GL Code and Sub Acc copy the edited cell's formula into
                                        // the workbook-level Tm_Account or Tm_Sub range. This
                                        // happens only when the record's worksheet is found.
                                        sheetToUpdate = SheetUtils.GetSheetFromId(repo.GetWorkbook(), record.Ref);
                                        if (sheetToUpdate != null)
                                        {
                                            RangeUtils.UpdateRange(repo.GetWorkbook(), "Tm_Account",
                                            r.Formula, UpdateValueType.Formula);
                                        }
                                        break;
                                    case "Sub Acc":
                                        sheetToUpdate = SheetUtils.GetSheetFromId(repo.GetWorkbook(), record.Ref);
                                        if (sheetToUpdate != null)
                                        {
                                            RangeUtils.UpdateRange(repo.GetWorkbook(), "Tm_Sub",
                                            r.Formula, UpdateValueType.Formula);
                                        }
                                        break;
                                    case "ReconcileTo":
                                        Log.Debug("Updating rec field");

                                        if (AppState.ApplicationType.Mode == Mode.TrialBalance)
                                        {
                                            // The old cached name is read before the cache is
                                            // updated, and the link runs only when that old value
                                            // was null. Example: the first ReconcileTo entry on a
                                            // row creates the link; a later change to another name
                                            // only updates the cache. All of this applies in
                                            // TrialBalance mode only.
                                            string oldRecName = AppState.GetCachedRecField(record);

                                            AppState.UpdateRecFieldCache(record);

                                            // Only do it if it doesn't already exist
                                            if (oldRecName == null)
                                            {
                                                sheetToUpdate = SheetUtils.GetSheetFromId(repo.GetWorkbook(), record.Ref);

                                                // LinkReferences receives the workbook's config and
                                                // the Index column layout. RunOnLink receives the
                                                // Index sheet, the record's worksheet and a
                                                // selection result that wraps the edited range.
                                                LinkReferences iLink =
                                                    new LinkReferences(AppState.GetWorkbookConfig(repo.GetWorkbook()),
                                                        RangeUtils.GetColumnInfo(s));

                                                await iLink.RunOnLink(s, sheetToUpdate,
                                                    new WorkpaperSelectionResult(r)
                                                    {
                                                        WorkpaperRecord = record
                                                    });

                                                Log.Debug("SheetChange Event - Complete");
                                            }
                                        }

                                        break;
                                }
                            }
                        }
                    }
                }
                else if(s.Name == "Home")
                {
                    // Only an edit whose address equals one of these workbook-level names goes
                    // further. A multi-cell edit that spans one of them does not match.
                    bool bisPeriodEndDate = IsLocatedInNamedRange(r, "PeriodEndDate");

                    if (!bisPeriodEndDate && !IsLocatedInNamedRange(r, "Cl_Name") &&
                        !IsLocatedInNamedRange(r, "Cl_Code"))
                    {
                        return;
                    }

                    if (bisPeriodEndDate)
                    {
                        // A change to the period end date first updates the config's period from
                        // the sheet's end and start dates. Only then are the details sent.
                        AppState.WorkbookConfig.UpdatePeriod(s.GetWorksheetEndDate(), s.GetWorksheetStartDate());
                    }

                    await WorkpaperService.UpdateDetails(s);
                }
                else if (IsLocatedInNamedRange(r, "Tm_Status", false))
                {
                    // The lookup uses the sheet-level Tm_Status name (workbookLevelRange is
                    // false), and the status comes from the cell's text.
                    await Utils.UpdateStatus(s, r.get_Value() as string);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error whilst processing change");
            }
            finally
            {
                ReleaseCom(ref sheetToUpdate, "sheetToUpdate", true);
            }
        }

        /// <summary>
        /// Treats template hyperlinks as commands. The SubAddress is read before the first await.
        /// It is split on "!", the last piece is split on backslashes, and each non-blank part is
        /// checked against the Go_ action names in turn. At most one action runs per part. Example:
        /// "Sheet1!Go_TickBox" yields the single part "Go_TickBox", which calls TickBox on the
        /// active cell.
        /// </summary>
        private async void adxExcelEvents_SheetFollowHyperlink(object sender, object sheet, object target)
        {
            var hyperlink = target as Hyperlink;
	        string hyperlinkAddress = hyperlink?.SubAddress;

            AppState.EnsureSynchronisationContextExists();
            await AppState.AssignActiveWorkbookConfig();

            if (AppState.ApplicationType.Mode == Mode.None 
                && !AppState.TemplateEditMode)
            {
                return;
            }

            var app = CurrentInstance.ExcelApp;

            if (app == null)
            {
                return;
            }

            Range cell = null;
            try
            {
                // Excel is recalculated before the active cell is read and before any action runs.
                app.Calculate();

                cell = app.ActiveCell;

                if (cell == null || hyperlinkAddress == null)
                {
                    return;
                }

                string[] array = null;

                try
                {
                    array = hyperlinkAddress.Split(new[] { "!" }, StringSplitOptions.None);
                }
                catch (COMException comEx)
                {
                    Log.Error(comEx, "Swallowed COMException while processing follow hyperlink");
                }

                if (array == null)
                {
                    return;
                }

                AppState.EnsureSynchronisationContextExists();

                // Each part runs in sequence. Example: "Go_Calculate\Go_Help" recalculates the
                // workbook and then shows help.
                string[] parts = array.Last().Split('\\').Where(ua => !string.IsNullOrWhiteSpace(ua)).ToArray();

                foreach (string part in parts)
                {
                    LogBootstrapper.AddThreadDetails(Log.Logger).Debug(
                        "[USER EVENT] Parsing hyperlink select for method {method}", part);

                    if (IsUserAction(part, "Go_Calculate"))
                    {
                        UserActions.Calculate(CurrentInstance.ExcelApp, nameof(adxExcelEvents_SheetFollowHyperlink));
                    }
                    else if (IsUserAction(part, "Go_AddWorkpaper"))
                    {
                        await UserActions.AddWorkpaper(cell);
                    }
                    else if (IsUserAction(part, "Go_DeleteWorkpaper"))
                    {
                        await UserActions.DeleteWorkpaper(cell);
                    }
                    else if (IsUserAction(part, "Go_ManageItems"))
                    {
                        UserActions.ManageWorkpaperItems(cell);
                    }
                    else if (IsUserAction(part, "Go_TickBox"))
                    {
                        await UserActions.TickBox(cell);
                    }
                    else if (IsUserAction(part, "Go_Toggle"))
                    {
                        await UserActions.CustomToggle(cell, part);
                    }
                    else if (IsUserAction(part, "Go_FollowHyperlink"))
                    {
                        await UserActions.FollowHyperlink(cell);
                    }
                    else if (IsUserAction(part, "Go_StatusLog"))
                    {
                        await UserActions.ShowStatusLog(cell);
                    }
                    else if (IsUserAction(part, "Go_RefreshSummary"))
                    {
                        await UserActions.RefreshSummary(cell);
                    }
                    else if (IsUserAction(part, "Go_Help"))
                    {
                        UserActions.Help();
                    }
                    else if (IsUserAction(part, "Go_OpeningBalance"))
                    {
                        await UserActions.StartAutoInserts(false);
                    }
                    else if (IsUserAction(part, "Go_Index"))
                    {
                        UserActions.GoToIndex(cell);
                    }
                    else if (IsUserAction(part, "Go_RollUp"))
                    {
                        UserActions.RollUp(cell);
                    }
                    else if (IsUserAction(part, "Go_Chat"))
                    {
                        UserActions.Chat(cell);
                    }
                    else if (IsUserAction(part, "Go_ExpandCollapse"))
                    {
                        UserActions.ExpandCollapse(cell, false);
                    }
                    else if (IsUserAction(part, "Go_ExpandAll"))
                    {
                        UserActions.ExpandCollapseAll(cell, true);
                    }
                    else if (IsUserAction(part, "Go_CollapseAll"))
                    {
                        UserActions.ExpandCollapseAll(cell, false);
                    }
                    else if (IsUserAction(part, "Go_ConfigureFileSource"))
                    {
                        await UserActions.ConfigureFileSource();
                    }
                    else if (IsUserAction(part, "Go_RefreshTrialBalance"))
                    {
                        await UserActions.RefreshTrialBalance();
                    }
                    else if (IsUserAction(part, "Go_CalculateLoan"))
                    {
                        UserActions.CalculateLoan(cell); 
                    }
                    else if (IsUserAction(part, "Go_ShowHideRows"))
                    {
	                    UserActions.ShowHideRows(cell);
                    }
                    else if (IsUserAction(part, "Go_ShowHideColumns"))
                    {
	                    UserActions.ShowHideColumns(cell);
                    }
                    else if (IsUserAction(part, "Go_SumRangeDetail", false))
                    {
                        // Prefix-only match. For the part "Go_SumRangeDetail_X", the text after
                        // the action name and its underscore, "X", is passed on. Go_SelectUser
                        // below extracts its argument the same way.
                        UserActions.SumRangeDetails(cell, part.Substring("Go_SumRangeDetail".Length + 1));
                    }
                    else if (IsUserAction(part, "Go_SelectUser", false))
                    {
                        await UserActions.SelectUser(cell, part.Substring("Go_SelectUser".Length + 1));
                    }
                    else if (IsUserAction(part, "Go_Item", false))
                    {
                        // The whole part, suffix included, is passed to EditWorkpaperItem.
                        await UserActions.EditWorkpaperItem(cell, part);
                    }
                    else if (IsUserAction(part.Split('.')[0], "Go_Command"))
                    {
                        // Only the text before the first '.' is matched. Both "Go_Command.X" and
                        // "Go_Command_Y.Z" therefore run RunGoCommands with the full part.
                        await UserActions.RunGoCommands(cell, part);
                    }
                }
            }
            catch (Exception ex)
            {
                LogBootstrapper.AddThreadDetails(Log.Logger).Error(ex, "ProcessFollowHyperlink error");
            }
            finally
            {
                ReleaseCom(ref cell, nameof(cell), true);
            }
        }

        /// <summary>
        /// Checks if value the name is equal to the action name.
        /// If allowStandalone is true, only exact name match is checked.
        /// If allowStandalone is false, actionName followed by '_' is checked.
        /// </summary>
        /// <param name="name">The name of the action</param>
        /// <param name="actionName">The name of the action being checked</param>
        /// <param name="allowStandalone"></param>
        /// <returns></returns>
        private bool IsUserAction(string name, string actionName, bool allowStandalone = true)
        {
            // && binds tighter than ||, so this reads as (allowStandalone and an exact match) or
            // (name + "_" starts with actionName + "_"). The second test alone accepts an exact
            // match and any name that continues with an underscore, whatever allowStandalone is.
            // With actionName "Go_Item": "Go_Item" gives true, "Go_Item_3" gives true and
            // "Go_Items" gives false.
            return allowStandalone && name == actionName || (name + "_").StartsWith(actionName + "_");
        }

        /// <summary>
        /// Returns true only when the named range's address string equals the target's. The default
        /// workbook-level lookup goes through the sheet's parent workbook and returns false when
        /// the target's parent is not a Worksheet. The sheet-level lookup uses the worksheet
        /// directly. Any exception gives false. Example: a name on a single cell does not match an
        /// edit of a two-cell block that contains it.
        /// </summary>
        private static bool IsLocatedInNamedRange(Range target, string name, bool workbookLevelRange = true)
        {
            Range namedRange = null;
            Worksheet ws = null;
            Workbook wb = null;

            try
            {
                ws = target.Parent as Worksheet;

                if (workbookLevelRange)
                {
                    if (ws == null)
                    {
                        return false;
                    }

                    wb = ws.Parent as Workbook;
                }

                namedRange = workbookLevelRange ? 
                    RangeUtils.GetNamedRange(wb, name) : RangeUtils.GetNamedRange(ws, name);

                return namedRange != null && namedRange.GetAddress() == target.GetAddress();
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // The finally runs after every return above, so all three references reach
                // ReleaseCom.
                ReleaseCom(ref namedRange, "r", true);
				ReleaseCom(ref ws, "ws", true);
				ReleaseCom(ref wb, "wb", true);
            }
        }

        /// <summary>
        /// When the manager initialises, this sets its non-public UseChildActivate property to
        /// true. The property is bound by name through reflection at run time, so InvokeMember
        /// throws if the member is not present.
        /// </summary>
        private void adxExcelTaskPanesManager_ADXInitialize(object sender,
	        ADXInitializeEventArgs e)
        {
            adxExcelTaskPanesManager.GetType().InvokeMember("UseChildActivate",
	            BindingFlags.NonPublic | BindingFlags.Instance |
	            BindingFlags.SetProperty, null, adxExcelTaskPanesManager, new object[] { true });
        }

	    /// <summary>
	    /// Private message ids 1025 and 1026. WindowActivate sends _wmOff first, and OnSendMessage
	    /// sends _wmOn after each _wmOff pass.
	    /// </summary>
	    private const int _wmOff = WmUser + 1;
	    private const int _wmOn = WmUser + 2;

	    /// <summary>
	    /// _iCounter counts failed lookups across _wmOff retries. _isFirstTime lets WindowActivate
	    /// start the cycle only once.
	    /// </summary>
	    private int _iCounter;
	    private bool _isFirstTime = true;

	    /// <summary>
	    /// pressed carries the toggle's new state. AppState.TemplateEditMode is read by the
	    /// double-click and hyperlink handlers.
	    /// </summary>
	    private void TemplateEditMode_OnClick(object sender, IRibbonControl control, bool pressed)
	    {
	        AppState.TemplateEditMode = pressed;
	    }
    }
}
