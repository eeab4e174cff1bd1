/*
 * Manages open Excel workbooks through COM interop: listing them, finding or opening one by path,
 * closing without saving, and deleting broken workbook names. Excel's collections are 1-based and
 * are walked by index. Each workbook, collection or name object taken from Excel is passed to
 * ComHelper.ReleaseCom in a finally block. The only exceptions are the workbook that OpenWorkbook
 * hands back and the Workbooks collection it opens from. Most Excel errors are logged or swallowed
 * rather than thrown.
 */
using AddinExpress.MSO;
using AddinExpress.XL;
using Microsoft.Office.Interop.Excel;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Workpapers.Next.Common
{
    internal static class WorkbookUtils
    {
        /// <summary>
        /// Type.Missing stands in for omitted optional COM arguments.
        /// </summary>
        internal static object Missing = Type.Missing;

        internal static IEnumerable<WorkbookName> GetWorkbookNames(_Application app)
        {
            Workbooks workbooks = null;
            try
            {
                workbooks = app.Workbooks;
                var count = workbooks.Count;
                var names = new List<WorkbookName>();
                try
                {
                    for (int i = 1; i <= count; i++)
                    {
                        Workbook workbook = workbooks[i];

                        if (workbook != null)
                        {
                            try
                            {
                                names.Add(WorkbookName.Create(workbook));
                            }
                            catch
                            {
                            }
                            finally
                            {
                                ComHelper.ReleaseCom(ref workbook, "workbook");
                            }
                        }
                    }
                }
                catch
                {
                }

                return names;
            }
            finally
            {
                ComHelper.ReleaseCom(ref workbooks, "workbooks");
            }
        }

        internal static Workbook OpenWorkbook(_Application app, WorkbookName workbookName, out bool alreadyOpen,
            bool hideIfNotOpen = false)
        {
            return OpenWorkbook(app, workbookName.Path, out alreadyOpen, hideIfNotOpen);
        }

        internal static Workbook OpenWorkbook(_Application app, string path, out bool alreadyOpen,
            bool hideIfNotOpen = false)
        {
            Workbook workbook = null;
            Workbooks workbooks = null;
            alreadyOpen = false;

            // See if this workbook is already open
            try
            {
                workbooks = app.Workbooks;

                var count = workbooks.Count;
                for (int i = 1; i <= count; i++)
                {
                    Workbook wb = workbooks[i];
                    try
                    {
                        if (wb == null)
                            continue;

                        // Match is exact string equality on the full path, so a different case or
                        // path form is treated as a different workbook.
                        if (wb.FullName == path)
                        {
                            alreadyOpen = true;
                            return wb;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Debug(ex, "Ignoring");
                    }
                    finally
                    {
                        // The matched workbook is returned to the caller unreleased; every other
                        // workbook visited is released here.
                        if (!alreadyOpen)
                        {
                            Log.Verbose("Closing and releasing previous workbook.");
                            ComHelper.ReleaseCom(ref wb, "wb");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "Ignoring");
            }
            finally
            {
                ComHelper.ReleaseCom(ref workbooks, "workbooks");
            }

            // Reached only when no open workbook matched, so alreadyOpen is still false from here
            // on.
            workbook = app.Workbooks.Open(path);

            if (workbook == null)
                throw new Exception("Failed to open workbook at " + path + ".");

            if (!alreadyOpen & hideIfNotOpen)
            {
                // Only the first window of the newly opened workbook is hidden.
                workbook.Windows[1].Visible = false;
            }

            return workbook;
        }

        internal static void CloseWorkbook(ref Workbook workbook)
        {
            try
            {
                // Closing with false discards unsaved changes; errors from closing or releasing
                // are swallowed, so the caller may be left holding a reference.
                workbook?.Close(false, Type.Missing, Type.Missing);

                ComHelper.ReleaseCom(ref workbook, "workbook");
                workbook = null;

            }
            catch
            {

            }

        }

        internal static void RemoveOrphanedWorkbookNamedRanges(_Workbook workbook)
        {
            if (workbook == null)
                return;

            Names names = null;
            
            try
            {
                names = workbook.Names;
                // Iterates from the end because deleting a name shifts the ones after it; deleting
                // item 3 of 5 would move item 4 into slot 3.
                for (var i = names.Count; i > 0; i--)
                {
                    Name name = null;
                    // Holds the name's text so the release label still names it after Delete.
                    var n = "";

                    try
                    {
                        name = names.Item(i, Type.Missing, Type.Missing);
                        n = name.Name;

                        // A name whose RefersTo contains #REF! points at deleted cells; a failed
                        // delete is logged and the loop continues with the next name.
                        if (name.RefersTo.ToString().Contains("#REF!"))
                        {
                            try
                            {
                                Log.Information("Deleting named range, {rangeName}", name.Name);
                                name.Delete();
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex, "Error deleting named range, {rangeName}", name.Name);
                            }
                        }
                    }
                    finally
                    {
                        ComHelper.ReleaseCom(ref name, "name " + n);
                    }
                }
            }
            catch(Exception ex)
            {
                // A failure outside the delete, such as reading an item, stops the whole pass and
                // is only logged.
                Log.Error(ex, "Error purging orphaned workbook named ranges");
            }
            finally
            {
                ComHelper.ReleaseCom(ref names, "names");
            }
        }
    }
}
