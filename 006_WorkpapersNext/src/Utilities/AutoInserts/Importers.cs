/*
 * Rolls closing balances from an import worksheet into the opening-balance named ranges of a
 * destination worksheet. Each Import method records both sheets' protection state, unprotects
 * them, finds the source and destination ranges, copies values, and puts the protection state back
 * in a finally block. The dynamic and single imports find the source by swapping "OB" for "CB" in
 * the destination name, while fixed lists pair rows by an identifier column whose layout
 * ParseFixedListRangeName reads from the name suffix. CopyValues writes the values and also
 * carries each cell's first hyperlink, and COM objects taken along the way are released through
 * ComHelper.ReleaseCom.
 */
using AddinExpress.XL;
using Microsoft.Office.Interop.Excel;
using Serilog;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Workpapers.Next.Common;
using System.Reflection;

namespace Workpapers.Next.Utilities.AutoInserts
{
	public class Importers
	{
		public Importers()
		{
			// Creating an instance sets the status bar text as a side effect.
			AppState.SetStatusBar("Importing Balances");
		}

		public void CopyWorkbookNamedRange(string rangeName, Workbook sourceWorkbook, Workbook destinationWorkbook)
		{
			object value = sourceWorkbook.GetRangeValueObject(rangeName);
			// Blank values and prompt text starting with "enter" in any case, such as "Enter
			// amount", are skipped, so the destination keeps what it already holds.
			if (string.IsNullOrWhiteSpace(value?.ToString()) || value.ToString().StartsWith("enter", StringComparison.InvariantCultureIgnoreCase))
			{
				return;
			}

			var destRange = destinationWorkbook.GetNamedRange(rangeName);
			if (destRange == null)
			{
				return;
			}

			// A failed write is swallowed and leaves the destination cell unchanged.
			try
			{
				destRange.Value2 = ValueSanitiser.Sanitise(value);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Values go across in one Value2 assignment, and then cells are paired by the same 1-based
		/// linear index to carry hyperlinks, so both ranges are expected to have the same shape.
		/// </summary>
		private void CopyValues(Range source, Range target)
		{
			target.Value2 = source.Value2;

			var cellCount = target.Cells.Count;
			for (var i = 1; i <= cellCount; i++)
			{
				Range sourceCell = null;
				Range destCell = null;
				// An error on one cell is ignored, so the remaining cells still get their
				// hyperlinks, and both cell references are released whether or not it fails.
				try
				{
					destCell = target.Cells[i];
					sourceCell = source.Cells[i];
					CopyHyperlink(sourceCell, destCell);
				}
				catch
				{
				}
				finally
				{
					ComHelper.ReleaseCom(ref destCell, "destCell");
					ComHelper.ReleaseCom(ref sourceCell, "sourceCell");
				}
			}
		}

		/// <summary>
		/// Only the first hyperlink of the source cell is copied, and empty optional parts are
		/// passed as Type.Missing so Excel treats them as omitted. Errors are logged, not rethrown.
		/// </summary>
		private void CopyHyperlink(Range sourceCell, Range targetCell)
		{
			Hyperlinks hyperlinks = null;
			Hyperlink hyperlink = null;

			try
			{
				hyperlinks = sourceCell.Hyperlinks;
				if (hyperlinks == null || hyperlinks.Count == 0) return;

				hyperlink = hyperlinks[1];
				if (hyperlink == null) return;

				targetCell.Hyperlinks.Add(
					Anchor: targetCell,
					Address: hyperlink.Address,
					SubAddress: hyperlink.SubAddress ?? Type.Missing,
					ScreenTip: hyperlink.ScreenTip ?? Type.Missing,
					TextToDisplay: hyperlink.TextToDisplay ?? Type.Missing
				);
			}
			catch (Exception e)
			{
				Log.Error(e, $"Error rolling over hyperlink. {e.GetBestMessage()}");
			}
			finally
			{
				if (hyperlink != null) ComHelper.ReleaseCom(ref hyperlink, "hyperlink");
				if (hyperlinks != null) ComHelper.ReleaseCom(ref hyperlinks, "hyperlinks");
			}
		}

		/// <summary>
		/// As an example, "FixedList_Cash.2_5_3" parses to Name "FixedList_Cash", an identifier in
		/// column 2, a closing value in column 5 and an opening value in column 3. All three are
		/// column positions inside the named range.
		/// </summary>
		public void ImportFixedList(Worksheet importWorkSheet, Worksheet destinationWorkSheet, string rngName)
		{
			// Range name format: FixedList_Name.rowIdentifierCol_closingCol_openingCol

			Range sourceRange = null;
			Range destRange = null;
			Range sourceMatchRange = null;
			Range destMatchRange = null;

			// The original protection states are captured before unprotecting, so the finally
			// block restores them rather than forcing protection on.
			var destProtected = destinationWorkSheet.ProtectContents;
			var sourceProtect = importWorkSheet.ProtectContents;

			try
			{
				AutoInsertUtils.Protect(destinationWorkSheet, false);
				AutoInsertUtils.Protect(importWorkSheet, false);

				// The ArgumentException is thrown after unprotecting, but the finally block still
				// restores protection.
				var rangeDetails = ParseFixedListRangeName(rngName);
				FixedListDetails rangeDetailsFromWorkbook = null;

				if (rangeDetails == null)
				{
					throw new ArgumentException($"Range name of {rngName} is not in a valid format for performing opening balance rollovers.");
				}

				// Get the source range and derive details from it
				sourceRange = importWorkSheet.GetNamedRange(rngName);

				// Search for range via new naming convention only
				if (sourceRange == null)
				{
					// When no range has the exact name, a name with the same "FixedList_…" prefix
					// is used instead. Its sheet-qualified form "Sheet!FixedList_X.1_4_2" is split
					// on '!', and the suffix is parsed again so the column numbers come from the
					// source's own name.
					sourceRange = importWorkSheet.GetNamedRangeByPrefix(rangeDetails.Name);

					if (sourceRange == null || sourceRange.Name == null) return;

					var sourceRangeDetailsSplit = ((Name)sourceRange.Name).Name.Split('!');
					var sourceRangeDetailsString = sourceRangeDetailsSplit.Length > 1 ? sourceRangeDetailsSplit[1] : null;

					rangeDetails = ParseFixedListRangeName(sourceRangeDetailsString);

					if (rangeDetails == null) return;
				}

				// Find the matching destination range
				var destNames = destinationWorkSheet.Names;
				try
				{
					// Names is 1-based, hence i + 1. Destination names are matched on the parsed
					// Name only, so the source and destination can use different column layouts.
					// Names without a sheet prefix are skipped.
					for (var i = 0; i < destNames.Count; i++)
					{
						var destName = destNames.Item(i + 1);
						try
						{
							var destNameSplit = destName.Name.Split('!');
							if (destNameSplit.Length < 2) continue;

							rangeDetailsFromWorkbook = ParseFixedListRangeName(destNameSplit[1]);

							if (rangeDetailsFromWorkbook != null && rangeDetailsFromWorkbook.Name == rangeDetails.Name)
							{
								destRange = destinationWorkSheet.GetNamedRange(destNameSplit[1]);
								// Returning or breaking here still runs both finally blocks, which
								// release destName and then destNames.
								if (destRange == null) return;
								break;
							}
						}
						finally
						{
							ComHelper.ReleaseCom(ref destName, "name");
						}
					}
				}
				finally
				{
					ComHelper.ReleaseCom(ref destNames, "names");
				}

				// This check covers the case where no destination name matched, in which
				// rangeDetailsFromWorkbook is either null or holds the last name parsed.
				if (rangeDetailsFromWorkbook == null || rangeDetailsFromWorkbook.Name != rangeDetails.Name) return;

				// Get the match columns using RowIdentifier property
				sourceMatchRange = sourceRange.Columns[rangeDetails.RowIdentifier] as Range;
				destMatchRange = destRange.Columns[rangeDetailsFromWorkbook.RowIdentifier] as Range;

				var cellsToProcess = sourceMatchRange.Cells;
				var cellsCount = cellsToProcess.Count;

				// Recalculating first lets Find with xlValues compare against current displayed
				// values.
				destMatchRange.Calculate();

				// A hidden identifier column is shown for the duration of the Find loop and hidden
				// again after it.
				var destIsHidden = (bool)destMatchRange.EntireColumn.Hidden;
				if (destIsHidden) destMatchRange.EntireColumn.Hidden = false;

				// Process each cell
				for (var x = 1; x <= cellsCount; x++)
				{
					var cell = (Range)cellsToProcess[x];

					// Rows whose identifier is blank are skipped.
					if (cell.Value2 == null || string.IsNullOrEmpty(cell.Value2.ToString())) continue;

					Range result = null;
					Range sourceCell = null;
					Range destCell = null;

					// The Find uses a whole-cell match and takes the first hit, so when an
					// identifier appears twice in the destination, only its first row receives the
					// value.
					try
					{
						// Find the matching identifier in the destination
						result = destMatchRange.Find(
							What: cell.Value2,
							LookIn: XlFindLookIn.xlValues,
							LookAt: (XlLookAt.xlWhole),
							SearchDirection: XlSearchDirection.xlNext
						);

						// Sheet rows are converted to range-relative rows. For example, with the
						// source range starting at row 10 and the identifier at row 13, 13 - 10 +
						// 1 = 4, so the closing value is read from row 4 of the range. With the
						// destination starting at row 20 and the match at row 21, the opening cell
						// is row 2 of that range.
						if (result != null)
						{
							// Get the closing value from source at the closing column
							sourceCell = sourceRange.Cells[cell.Row - sourceRange.Row + 1, rangeDetails.ClosingColumn] as Range;

							// Get the opening value in destination at the opening column
							destCell = destRange.Cells[result.Row - destRange.Row + 1, rangeDetailsFromWorkbook.OpeningColumn] as Range;

							// Only copy when the destination cell has no formula
							if (sourceCell != null && destCell != null && destCell.HasFormula != null
								&& !bool.Parse(destCell.HasFormula.ToString()))

							{
								// Destination cells holding formulas are left untouched, and only
								// constant cells are overwritten by value and hyperlink.
								CopyValues(sourceCell, destCell);
							}
						}
					}
					finally
					{
						// Every reference made in this iteration, including the enumerated cell,
						// is released before the next cell is processed.
						ComHelper.ReleaseCom(ref result, "find");
						ComHelper.ReleaseCom(ref sourceCell, "sourceCell");
						ComHelper.ReleaseCom(ref destCell, "destCell");
						ComHelper.ReleaseCom(ref cell, "cell");
					}
				}

				// Restore hidden state
				if (destIsHidden) destMatchRange.EntireColumn.Hidden = true;
			}
			finally
			{
				ComHelper.ReleaseCom(ref sourceMatchRange, "sourceMatchRange");
				ComHelper.ReleaseCom(ref destMatchRange, "destMatchRange");
				ComHelper.ReleaseCom(ref sourceRange, "source");
				ComHelper.ReleaseCom(ref destRange, "dest");

				AutoInsertUtils.Protect(destinationWorkSheet, destProtected);
				AutoInsertUtils.Protect(importWorkSheet, sourceProtect);
			}
		}

		/// <summary>
		/// Null is returned for a name that does not start with "FixedList", does not have exactly
		/// one '.', has fewer than three '_' parts after the dot, or has a non-integer part
		/// (int.Parse throws and the catch handles it). Parts after the third are ignored.
		/// </summary>
		private FixedListDetails ParseFixedListRangeName(string rangeName)
		{
			var result = new FixedListDetails();

			try
			{
				if (string.IsNullOrEmpty(rangeName) || !rangeName.StartsWith("FixedList"))
				{
					return null;
				}

				var split = rangeName.Split('.');

				if (split.Length != 2)
				{
					return null;
				}

				result.Name = split[0];

				var valuesSplit = split[1].Split('_');
				if (valuesSplit.Length < 3)
				{
					return null;
				}

				// Parse row and column numbers from the range name
				result.RowIdentifier = int.Parse(valuesSplit[0]);
				result.ClosingColumn = int.Parse(valuesSplit[1]);
				result.OpeningColumn = int.Parse(valuesSplit[2]);

				return result;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Every "OB" in the name becomes "CB" to find the source, so "Loans_OB" reads from
		/// "Loans_CB". The destination is first resized to the source's row count, and then values
		/// and hyperlinks are copied.
		/// </summary>
		public void ImportDynamicList(Worksheet importWorkSheet, Worksheet destinationWorkSheet, string rngName)
		{
			Range sourceRange = null, destRange = null;

			var destProtected = destinationWorkSheet.ProtectContents;
			var sourceProtect = importWorkSheet.ProtectContents;

			try
			{
				AutoInsertUtils.Protect(destinationWorkSheet, false);
				AutoInsertUtils.Protect(importWorkSheet, false);

				sourceRange = importWorkSheet.GetNamedRange(rngName.Replace("OB", "CB"));
				destRange = destinationWorkSheet.GetNamedRange(rngName);

				if (sourceRange == null || destRange == null)
				{
					return;
				}

				var sourceRows = sourceRange.Rows;
				var destRows = destRange.Rows;
				var destCells = destRange.Cells;

				try
				{
					// If the source has 5 rows and the destination 3, the destination's last row
					// is copied and inserted twice. Inserting inside the range makes the named
					// range grow.
					if (sourceRows.Count > destRows.Count)
					{
						var diff = sourceRows.Count - destRows.Count;
						for (var i = 1; i <= diff; i++)
						{
							Range toCopy = null;
							Range entireRow = null;

							try
							{
								toCopy = destCells[destRows.Count, i] as Range;
								entireRow = toCopy.EntireRow;
								// Calling Insert right after Copy inserts the copied cells, so
								// each new row takes on the last row's formats and formulas.
								entireRow.Copy();
								entireRow.Insert(XlInsertShiftDirection.xlShiftDown);
							}
							finally
							{
								ComHelper.ReleaseCom(ref toCopy, "toCopy");
								ComHelper.ReleaseCom(ref entireRow, "entireRow");
							}
						}
					}

					if (sourceRows.Count < destRows.Count)
					{
						var diff = destRows.Count - sourceRows.Count;
						for (var i = 1; i <= diff; i++)
						{
							Range toDelete = null;
							Range entireRow = null;

							try
							{
								// Each pass deletes the range's current last row, reading
								// Rows.Count fresh each time. A 6-row destination with a 4-row
								// source loses its last two rows.
								toDelete = destRange.Cells[destRange.Rows.Count, i] as Range;
								entireRow = toDelete.EntireRow;
								entireRow.Delete();
							}
							finally
							{
								ComHelper.ReleaseCom(ref toDelete, "toDelete");
								ComHelper.ReleaseCom(ref entireRow, "entireRow");
							}
						}
					}

					// Get fresh reference after potential modifications
					destRange = destinationWorkSheet.GetNamedRange(rngName);

					// The reference is fetched again so the copy targets the resized range, with
					// values plus hyperlinks.
					CopyValues(sourceRange, destRange);
				}
				finally
				{
					ComHelper.ReleaseCom(ref sourceRows, "sourceRows");
					ComHelper.ReleaseCom(ref destRows, "destRows");
					ComHelper.ReleaseCom(ref destCells, "destCells");
				}
			}
			finally
			{
				ComHelper.ReleaseCom(ref sourceRange, "Source");
				ComHelper.ReleaseCom(ref destRange, "Dest");

				AutoInsertUtils.Protect(destinationWorkSheet, destProtected);
				AutoInsertUtils.Protect(importWorkSheet, sourceProtect);
			}
		}

		/// <summary>
		/// The resizing works the same way as ImportDynamicList, but the data goes through the
		/// clipboard with a values-only paste, so hyperlinks and formats are not carried across.
		/// </summary>
		public void ImportDynamicBalances(Worksheet importWorkSheet, Worksheet destinationWorkSheet, string rngName)
		{
			Range sourceRange = null, destRange = null;

			var destProtected = destinationWorkSheet.ProtectContents;
			var sourceProtect = importWorkSheet.ProtectContents;

			try
			{
				AutoInsertUtils.Protect(destinationWorkSheet, false);
				AutoInsertUtils.Protect(importWorkSheet, false);

				sourceRange = importWorkSheet.GetNamedRange(rngName.Replace("OB", "CB"));
				destRange = destinationWorkSheet.GetNamedRange(rngName);

				if (sourceRange == null || destRange == null)
				{
					return;
				}

				var sourceRows = sourceRange.Rows;
				var destRows = destRange.Rows;

				if (sourceRows.Count > destRows.Count)
				{
					var diff = sourceRows.Count - destRows.Count;
					for (var i = 1; i <= diff; i++)
					{
						var toCopy = destRange.Cells[destRows.Count, i] as Range;
						var entireRow = toCopy.EntireRow;
						entireRow.Copy();
						entireRow.Insert(XlInsertShiftDirection.xlShiftDown);

						ComHelper.ReleaseCom(ref toCopy, "toCopy");
						ComHelper.ReleaseCom(ref entireRow, "entireRow");
					}
				}

				if (sourceRows.Count < destRows.Count)
				{
					var diff = destRows.Count - sourceRows.Count;
					for (var i = 1; i <= diff; i++)
					{
						var toDelete = destRange.Cells[destRows.Count, i] as Range;
						var entireRow = toDelete.EntireRow;
						entireRow.Delete();

						ComHelper.ReleaseCom(ref toDelete, "toDelete");
						ComHelper.ReleaseCom(ref entireRow, "entireRow");
					}
				}

				// The Copy and PasteSpecial pair uses the clipboard and overwrites the whole
				// destination range with the source's values.
				sourceRange.Copy();
				destRange.PasteSpecial(XlPasteType.xlPasteValues, XlPasteSpecialOperation.xlPasteSpecialOperationNone);

				ComHelper.ReleaseCom(ref sourceRows, "sourceRows");
				ComHelper.ReleaseCom(ref destRows, "destRows");
			}
			finally
			{
				ComHelper.ReleaseCom(ref sourceRange, "Source");
				ComHelper.ReleaseCom(ref destRange, "Dest");

				AutoInsertUtils.Protect(destinationWorkSheet, destProtected);
				AutoInsertUtils.Protect(importWorkSheet, sourceProtect);
			}
		}

		/// <summary>
		/// Only the top-left cell is copied, and a null source value leaves the destination as it
		/// is instead of clearing it.
		/// </summary>
		public void ImportSingle(Worksheet importWorkSheet, Worksheet destinationWorkSheet, string rngName)
		{
			Range sourceRange = null, destRange = null;

			var destProtected = destinationWorkSheet.ProtectContents;
			var sourceProtect = importWorkSheet.ProtectContents;

			try
			{
				AutoInsertUtils.Protect(destinationWorkSheet, false);
				AutoInsertUtils.Protect(importWorkSheet, false);

				sourceRange = importWorkSheet.GetNamedRange(rngName.Replace("OB", "CB"));
				destRange = destinationWorkSheet.GetNamedRange(rngName);

				if (sourceRange == null || destRange == null)
				{
					return;
				}

				var destVal = destRange.Cells[1, 1] as Range;
				var sourceVal = sourceRange.Cells[1, 1] as Range;

				if (sourceVal.get_Value() != null)
				{
					try
					{
						CopyValues(sourceVal, destVal);
					}
					catch (TargetInvocationException)
					{
					}
				}

				ComHelper.ReleaseCom(ref destVal, "destVal");
				ComHelper.ReleaseCom(ref sourceVal, "sourceVal");
			}
			finally
			{
				ComHelper.ReleaseCom(ref sourceRange, "Source");
				ComHelper.ReleaseCom(ref destRange, "Dest");

				AutoInsertUtils.Protect(destinationWorkSheet, destProtected);
				AutoInsertUtils.Protect(importWorkSheet, sourceProtect);
			}
		}
	}

	/// <summary>
	/// Holds the parts parsed from a FixedList range name, with the three numbers as 1-based column
	/// positions inside that range.
	/// </summary>
	internal class FixedListDetails
	{
		public string Name { get; set; }
		public int RowIdentifier { get; set; }
		public int ClosingColumn { get; set; }
		public int OpeningColumn { get; set; }
	}
}
