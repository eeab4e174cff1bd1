/*
 * Handles Excel worksheet events for the add-in, sending double-clicks, cell edits, hyperlink
 * clicks and selection changes to UserActions, WorkpaperService and the workpaper repository. Each
 * active handler first reads AppState.ApplicationType.Mode and does nothing when it is None. The
 * sheet name then picks the branch: "Index" gets workpaper actions, "Home" gets client detail
 * updates, and other sheets respond only to specific named cells. COM objects the handlers obtain
 * are released in finally blocks. Exceptions are reported through AppState.RaygunClient and not
 * rethrown to Excel.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;

namespace Workpapers.Next
{
	/// <summary>
	/// Handlers with empty bodies leave those events with no add-in action.
	/// </summary>
	public class ExcelWorksheetEvents : AddinExpress.MSO.ADXExcelWorksheetEvents
	{
		public ExcelWorksheetEvents(AddinExpress.MSO.ADXAddinModule module) : base(module)
		{
		}

		public override void ProcessBeforeDoubleClick(object targetRange, Int32 elementId, Int32 arg1, Int32 arg2, AddinExpress.MSO.ADXCancelEventArgs e)
		{
			Log.Debug("BeforeDoubleClick: Processing before double click event");

			// Refreshes the configuration for the active workbook before the mode check, so Mode
			// reflects the workbook that was clicked.
			AppState.AssignActiveWorkbookConfig();

			if (AppState.ApplicationType.Mode == Mode.None)
			{
				Log.Debug("BeforeDoubleClick: Not a Smart Workpaper workbook, exiting.");
				return;
			}

			var target = targetRange as Range;

			if (target == null)
			{
				Log.Debug("BeforeDoubleClick: Range is null, exiting.");
				return;
			}

			// Builds a separate range from the target's address on its own worksheet; the outer
			// finally releases this object, not the host-supplied target.
			Range activeRange = target.Worksheet.Range[target.get_Address()];

			// Only the top-left cell is read; a number, date or empty cell makes cellValue null,
			// which fails every text check below.
			var cellValue = (activeRange.Cells[1, 1] as Range).Value as string;

			try
			{
				try
				{
					// The add-workpaper, delete and link checks each cancel Excel's default edit
					// and return; the help and opening-balances checks cancel but do not return.
					if (activeRange.Worksheet.Name == "Index")
					{
						var wpr = new Model.WorkpaperRecordRepository(activeRange.Worksheet);
						try
						{
							// A double-click in column 3 or column 5 adds a workpaper only when the
							// cell holds the "add workpaper" text.
							if (((activeRange.Cells[1, 1] as Range).Column == 3 || (activeRange.Cells[1, 1] as Range).Column == 5) && !string.IsNullOrEmpty(cellValue) && cellValue.ToLower() == "add workpaper")
							{
								e.Cancel = true;
								UserActions.AddWorkpaper(activeRange.Cells[1, 1] as Range);
								return;
							}

							// A multi-cell double-click stops here, so only the add-workpaper
							// check above applies to it.
							if (activeRange.Count > 1)
							{
								return;
							}

							// Only a single cell holding exactly "Q" triggers deletion; the
							// comparison is case-sensitive.
							if (cellValue == "Q")
							{
								e.Cancel = true;
								UserActions.DeleteWorkpaper(activeRange);
								return;
							}

							// The "Links" column number comes from the sheet's column info; a cell
							// in that column holding "Add" is not followed.
							var colIndex = RangeUtils.GetColumnInt(RangeUtils.GetColumnInfo(activeRange.Worksheet), "Links");
							if (activeRange.Column == colIndex && cellValue != "Add")
							{
								Log.Debug("BeforeDoubleClick: Executing code to follow hyperlink");
								e.Cancel = true;
								UserActions.FollowHyperlink(activeRange);
								return;
							}

							// Named cells match by address text: if Tm_Help refers to $B$2 and the
							// clicked cell is $B$2, help opens.
							Range hr = RangeUtils.GetNamedRange(activeRange.Worksheet.Parent as Workbook, "Tm_Help");
							if (hr != null && activeRange.get_Address() == hr.get_Address())
							{
								e.Cancel = true;
								UserActions.Help();
							}

							Range op = RangeUtils.GetNamedRange(activeRange.Worksheet.Parent as Workbook, "Tm_OpeningBalances");
							if (op != null && activeRange.get_Address() == op.get_Address())
							{
								e.Cancel = true;
								UserActions.StartAutoInserts();
							}
						}
						finally
						{
							wpr.Dispose();
						}

						// Also reached after the help or opening-balances actions, since neither
						// returns.
						Log.Debug("BeforeDoubleClick: unable to find relevant action in the index for this range");
					}
					else
					{
						// Outside the index, only the sheet-level Tm_Index cell responds.
						Range ir = RangeUtils.GetNamedRange(activeRange.Worksheet, "Tm_Index");
						if (ir != null && activeRange.get_Address() == ir.get_Address())
						{
							e.Cancel = true;
							UserActions.GoToIndex(activeRange.Cells[1, 1] as Range);
						}
					}
				}
				finally
				{
					if (activeRange != null)
					{
						Marshal.ReleaseComObject(activeRange);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and reported but not rethrown.
				Log.Error("Error executing double click event", ex);
				AppState.RaygunClient.Send(ex);
			}
		}

		public override void ProcessChange(object targetRange)
		{
			// Unlike the double-click handler, this does not refresh the workbook config, so Mode
			// is whatever was last assigned.
			if (AppState.ApplicationType.Mode == Mode.None)
			{
				return;
			}

			Range target = null;
			Worksheet activeSheet = null;

			try
			{
				target = targetRange as Range;

				if (target == null)
				{
					return;
				}

				activeSheet = target.Worksheet;

				if (activeSheet.Name == "Index")
				{
					var wpr = new Model.WorkpaperRecordRepository(target.Worksheet);
					// PropertySelected maps the edited cell to a column property name; only three
					// of those names are acted on.
					var property = wpr.PropertySelected(target);

					if (new [] { "Status", "GL Code", "Sub Acc" }.Any(c => c == property))
					{
						// Invalid records are ignored, so edits on blank or malformed rows do
						// nothing.
						var record = wpr.ReadFromRow(target.Row, false);

						if (record.IsValid)
						{
							Worksheet sheet = null;
							try
							{
								switch (property)
								{
									case "Status":
										Utils.UpdateStatus(record, wpr, target.Value as string);
										break;
									case "GL Code":
										// The sheet lookup serves only to check that a sheet with
										// the record's Ref exists; the value is written to the
										// workbook-level Tm_Account range.
										sheet = SheetUtils.GetSheetFromId(wpr.Workbook, record.Ref);
										if (sheet != null)
										{
											RangeUtils.UpdateRange(wpr.Workbook, "Tm_Account", target.Value);
										}
										break;
									case "Sub Acc":
										sheet = SheetUtils.GetSheetFromId(wpr.Workbook, record.Ref);
										if (sheet != null)
										{
											RangeUtils.UpdateRange(wpr.Workbook, "Tm_Sub", target.Value);
										}
										break;
								}
							}
							finally
							{
								if (sheet != null)
								{
									Marshal.ReleaseComObject(sheet);
								}
							}
						}
					}
				}
				else if ((activeSheet != null) && (activeSheet.Name == "Home"))
				{
					// The three checks are independent; a period end date edit updates the config
					// period before details are refreshed, so they use the new dates.
					if (IsLocatedInNamedRange(target, "Cl_Name"))
					{
						WorkpaperService.UpdateDetails(activeSheet);
					}

					if (IsLocatedInNamedRange(target, "Cl_Code"))
					{
						WorkpaperService.UpdateDetails(activeSheet);
					}

					if (IsLocatedInNamedRange(target, "PeriodEndDate"))
					{
						AppState.WorkbookConfig.UpdatePeriod(DateUtils.GetWorksheetEndDate(activeSheet), DateUtils.GetWorksheetStartDate(activeSheet));
						WorkpaperService.UpdateDetails(activeSheet);
					}
				}
				else if (IsLocatedInNamedRange(target, "Tm_Status", false))
				{
					Utils.UpdateStatus(activeSheet, target.Value as string);
				}
			}
			catch (Exception ex)
			{
				AppState.RaygunClient.Send(ex);
			}
			finally
			{
				// The sheet is released on every path, including early returns; the range
				// belongs to the host and is left alone.
				if (activeSheet != null)
				{
					Marshal.ReleaseComObject(activeSheet);
				}
			}
		}

		/// <summary>
		/// Tests whether the specified target cell is named <paramref name="name"/>. If <paramref name="workbookLevelRange"/> is true, the check is done at workbook level, otherwise it's done at sheet level.
		/// </summary>
		private bool IsLocatedInNamedRange(Range target, string name, bool workbookLevelRange = true)
		{
			Workbook book = null;
			Worksheet checkSheet = null;
			Range checkRange = null;

			try
			{
				checkSheet = target.Parent as Worksheet;

				// The workbook lookup needs the parent sheet; the sheet-level lookup passes
				// checkSheet directly.
				if (workbookLevelRange)
				{
					if (checkSheet == null)
					{
						return false;
					}

					book = checkSheet.Parent as Workbook;
				}

				checkRange = (workbookLevelRange ? RangeUtils.GetNamedRange(book, name) : RangeUtils.GetNamedRange(checkSheet, name));
				return ((checkRange != null) && (checkRange.get_Address() == target.get_Address()));
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				// All three references are released on every path, including the early and
				// exception returns.
				RangeUtils.ReleaseRange(ref checkRange);

				if (checkSheet != null)
				{
					Marshal.ReleaseComObject(checkSheet);
				}

				if (book != null)
				{
					Marshal.ReleaseComObject(book);
				}
			}
		}

		public override void ProcessActivate()
		{
		}

		public override void ProcessBeforeRightClick(object target, AddinExpress.MSO.ADXCancelEventArgs e)
		{
		}

		public override void ProcessCalculate()
		{
		}

		public override void ProcessDeactivate()
		{
		}

		public override void ProcessDragOver()
		{
		}

		public override void ProcessDragPlot()
		{
		}

		public override void ProcessFollowHyperlink(object target)
		{
			AppState.AssignActiveWorkbookConfig();

			if (AppState.ApplicationType.Mode == Mode.None)
			{
				return;
			}

			var app = AddinModule.CurrentInstance.ExcelApp;

			if (app == null)
			{
				return;
			}

			Range activeCell = null;
			try
			{
				// Recalculates the application before acting, so the actions below see current
				// formula values.
				app.Calculate();

				var link = target as Hyperlink;
				activeCell = app.ActiveCell;

				if ((activeCell == null) || (link == null) || (link.SubAddress == null))
				{
					return;
				}

				String[] parts = null;
				try
				{
					// A sub-address such as "Sheet1!Go_Help" splits on '!' and its last part is
					// the command; with no '!' the whole sub-address is the command.
					parts = link.SubAddress.Split('!');
				}
				catch (COMException cex)
				{
					Log.Error("Swallowed COMException while processing follow hyperlink", cex);
				}

				if (parts == null)
				{
					return;
				}

				// found a command link
				Log.Debug("Parsing hyperlink to appropriate user action");
				// Exact command names are handled here; prefixed names are checked afterwards, so
				// "Go_Toggle_X" skips the "Go_Toggle" case and reaches CustomToggle.
				switch (parts.Last())
				{
					case "Go_Calculate":
						UserActions.Calculate(AddinModule.CurrentInstance.ExcelApp);
						break;
					case "Go_AddWorkpaper":
						UserActions.AddWorkpaper(activeCell);
						break;
					case "Go_DeleteWorkpaper":
						UserActions.DeleteWorkpaper(activeCell);
						break;
					case "Go_ManageItems":
						UserActions.ManageWorkpaperItems(activeCell);
						break;
					case "Go_TickBox":
						UserActions.TickBox(activeCell);
						break;
					case "Go_Toggle":
						UserActions.Toggle(activeCell);
						break;
					case "Go_FollowHyperlink":
						UserActions.FollowHyperlink(activeCell);
						break;
					case "Go_StatusLog":
						UserActions.ShowStatusLog(activeCell);
						break;
					case "Go_RefreshSummary":
						UserActions.RefreshSummary(activeCell);
						break;
					case "Go_Help":
						UserActions.Help();
						break;
					case "Go_OpeningBalance":
						UserActions.StartAutoInserts();
						break;
					case "Go_Index":
						UserActions.GoToIndex(activeCell);
						break;
					case "Go_RollUp":
						UserActions.RollUp(activeCell);
						break;
					case "Go_Chat":
						UserActions.Chat(activeCell);
						break;
					case "Go_ExpandCollapse":
						UserActions.ExpandCollapse(activeCell, false);
						break;
					case "Go_ExpandAll":
						UserActions.ExpandCollapseAll(activeCell, true);
						break;
					case "Go_CollapseAll":
						UserActions.ExpandCollapseAll(activeCell, false);
						break;
					case "Go_ConfigureFileSource":
						UserActions.ConfigureFileSource();
						break;
					case "Go_RefreshTrialBalance":
						UserActions.RefreshTrialBalance();
						break;
					case "Go_CalculateLoan":
						UserActions.CalculateLoan(activeCell);
						break;
				}

				if (parts.Last().StartsWith("Go_Toggle_"))
				{
					// CustomToggle and EditWorkpaperItem receive the full name, prefix included.
					UserActions.CustomToggle(activeCell, parts.Last());
				}

				if (parts.Last().StartsWith("Go_SumRangeDetail_"))
				{
					// Substring(18) drops the 18-character "Go_SumRangeDetail_" prefix, so
					// "Go_SumRangeDetail_Costs" passes "Costs".
					UserActions.SumRangeDetails(activeCell, parts.Last().Substring(18));
				}

				if (parts.Last().StartsWith("Go_SelectUser_"))
				{
					// Substring(14) drops the 14-character "Go_SelectUser_" prefix.
					UserActions.SelectUser(activeCell, parts.Last().Substring(14));
				}

				if (parts.Last().StartsWith("Go_Item_"))
				{
					UserActions.EditWorkpaperItem(activeCell, parts.Last());
				}
			}
			catch (Exception ex)
			{
				AppState.RaygunClient.Send(ex);
			}
			finally
			{
				if (activeCell != null)
				{
					Marshal.ReleaseComObject(activeCell);
				}
			}
		}

		public override void ProcessMouseDown(Int32 button, Int32 shift, Int32 x, Int32 y)
		{
		}

		public override void ProcessMouseMove(Int32 button, Int32 shift, Int32 x, Int32 y)
		{
		}

		public override void ProcessMouseUp(Int32 button, Int32 shift, Int32 x, Int32 y)
		{
		}

		public override void ProcessPivotTableUpdate(object target)
		{
		}

		public override void ProcessResize()
		{
		}

		public override void ProcessSelect(Int32 elementId, Int32 arg1, Int32 arg2)
		{
		}

		public override void ProcessSelectionChange(object target)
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
				// this will occur if this is called prematurely
				return;
			}

			Range sel = null;
			Worksheet activeSheet = null;
			try
			{
				sel = target as Range;

				if (sel != null)
				{
					activeSheet = sel.Worksheet;
				}

				if ((sel != null) && (sel.Worksheet.Name == "Index"))
				{
					var wpr = new Model.WorkpaperRecordRepository(sel.Worksheet);
					var property = wpr.PropertySelected(sel);

					// Only the "Reconcile To" column is handled, and only for records whose type
					// maps to a balance reference.
					if (new[] { "Reconcile To" }.Any(c => c == property))
					{
						var record = wpr.ReadFromRow(sel.Row, false);

						if (record.IsValid && (record.WPType.GetRefFromType() == ReferenceType.Balance))
						{
							Worksheet sheet = null;
							try
							{
								switch (property)
								{
									case "Reconcile To":
										sheet = SheetUtils.GetSheetFromId(wpr.Workbook, record.Ref);
										// Reconcile names are read from the sheet whose id matches
										// the record's Ref.
										var items = SheetUtils.GetReconcileNamesFromSheet(sheet);
										
										// Existing validation is removed first, so the list always
										// reflects current names; with no names the cell keeps no
										// validation at all.
										sel.Validation.Delete();
										if (items.Count() > 0)
										{
											// Names are joined by commas, so "Bank" and "Loan"
											// give "Bank,Loan"; the warning alert style still lets
											// the user enter a value outside the list.
											sel.Validation.Add(XlDVType.xlValidateList, XlDVAlertStyle.xlValidAlertWarning, XlFormatConditionOperator.xlBetween,
												Formula1: String.Join(",", items));
											sel.Validation.IgnoreBlank = true;
											sel.Validation.InCellDropdown = true;
										}
										break;
								}
							}
							finally
							{
								if (sheet != null)
								{
									Marshal.ReleaseComObject(sheet);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				AppState.RaygunClient.Send(ex);
			}
			finally
			{
				// Both the sheet and the selection range are released here, whichever path ended
				// the handler.
				if (activeSheet != null)
				{
					Marshal.ReleaseComObject(activeSheet);
				}

				if (sel != null)
				{
					Marshal.ReleaseComObject(sel);
				}
			}
		}

		public override void ProcessSeriesChange(Int32 seriesIndex, Int32 pointIndex)
		{
		}
	}
}
