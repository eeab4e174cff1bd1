/*
 * Keeps a per-instance cache of template houses, one per cloud product and period or per local
 * subfolder, creating each on first request. AppState picks the current house: the local subfolder
 * when cloud is off, otherwise the current product and period. The local implementation fills a
 * house's worksheet list from a SQLite catalogue under the configured local path and sorts it by
 * reference, then title. It raises the house's loaded event after both success and failure.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading.Tasks;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.Model;

namespace Workpapers.Next.Repositories
{
    internal abstract class WorksheetRepository
    {
        private List<TemplatesHouse> _TemplatesList;
        /// <summary>
        /// Created lazily so the lookups below never see null; assigning null makes the next read
        /// start a fresh empty list.
        /// </summary>
        public List<TemplatesHouse> TemplatesList
        {
            get
            {
                if (_TemplatesList == null)
                {
                    _TemplatesList = new List<TemplatesHouse>();
                }
                return _TemplatesList;
            }
            set { _TemplatesList = value; }
        }

        public TemplatesHouse TemplateHouse()
        {
            return !AppState.UseCloud
                ? GetHouse(AppState.LocalTemplateSubFolder)
                : GetHouse(AppState.ProductNumber, AppState.Period);
        }

        public TemplatesHouse GetHouse(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            var info = AppState.GetWorkbookConfig(workbook);
            return GetHouse(info.ProductNumber, info.Period);
        }

        /// <summary>
        /// Looks up by the id from CloudId; a miss creates and caches the house, so repeated calls
        /// with the same product and period return the same instance.
        /// </summary>
        public TemplatesHouse GetHouse(int productNumber, DateTime period)
        {
            var id = TemplatesHouse.CloudId(productNumber, period);
            var house = TemplatesList.FirstOrDefault(l => l.Id == id);
            if (house == null)
            {
                house = TemplatesHouse.Create(productNumber, period);
                TemplatesList.Add(house);
            }
            return house;
        }
        /// <summary>
        /// Same get-or-add as the cloud overload, keyed by the LocalId of the subfolder.
        /// </summary>
        public TemplatesHouse GetHouse(string subFolder)
        {
            var id = TemplatesHouse.LocalId(subFolder);
            var house = TemplatesList.FirstOrDefault(l => l.Id == id);
            if (house == null)
            {
                house = TemplatesHouse.Create(subFolder);
                TemplatesList.Add(house);
            }
            return house;
        }

        public abstract Task LoadAvailableWorksheetsAsync(TemplatesHouse house);
        public abstract Task<string> GetWorksheetFilePathAsync(TemplatesHouse house, WorkpaperTemplateDetailed templateDetailed); 
    }

    // local files
    internal class LocalWorksheetRepository : WorksheetRepository
    {
        private string GetIxsaLiaTemplatesPath(TemplatesHouse house)
        {
            // Whether AppState's subfolder is empty decides the layout, and the house's SubFolder
            // is what gets inserted: localPath C:\Data with subfolder X gives C:\Data\X\BusFit
            // Templates\. Backslashes are then swapped for the platform separator.
            return (string.IsNullOrEmpty(AppState.LocalTemplateSubFolder) 
                ? AppState.Settings.AppSettings.Settings["localPath"].Value + @"\BusFit Templates\"
                : AppState.Settings.AppSettings.Settings["localPath"].Value + @"\" + house.SubFolder + @"\BusFit Templates\").Replace('\\', System.IO.Path.DirectorySeparatorChar); 
        }

        private string GetFirmTemplatesPath(TemplatesHouse house)
        {
            // Same layout with a Practice Templates folder, but backslashes are left as they are.
            return string.IsNullOrEmpty(AppState.LocalTemplateSubFolder)
                ? AppState.Settings.AppSettings.Settings["localPath"].Value + @"\Practice Templates\"
                : AppState.Settings.AppSettings.Settings["localPath"].Value + @"\" + house.SubFolder + @"\Practice Templates\";
        }

        public override async Task LoadAvailableWorksheetsAsync(TemplatesHouse house)
        {
            try
            {
                var worksheets = new List<WorkpaperTemplateDetailed>();

                // The SQLite read and AddRange run on a thread-pool thread; the await resumes
                // before the list is sorted.
                await Task.Run(() => worksheets.AddRange(LoadWorksheets(GetIxsaLiaTemplatesPath(house), @"_IxsaLia List.sqlite", TemplateType.IxsaLia)));
                // Local files don't support firm templates

                house.Worksheets = worksheets.OrderBy(w => w.Reference).ThenBy(w => w.Title).ToList();
            }
            catch (Exception ex)
            {
                // On failure the list is null and the message is kept on the house, so listeners
                // must check ErrorLoadingWorksheets.
                house.Worksheets = null;
                house.ErrorLoadingWorksheets = "Unable to load local worksheets: " + ex.Message;
            }
            finally
            {
                // Raised after success and failure alike, so anything waiting on the event is
                // always signalled.
                house.OnWorksheetsLoaded(EventArgs.Empty);
            }
        }

        private IEnumerable<WorkpaperTemplateDetailed> LoadWorksheets(string path, string templateFileName, TemplateType type)
        {
            var templates = new List<WorkpaperTemplateDetailed>();

            SQLiteConnection conn = null;
            try
            {
                // FailIfMissing makes Open throw when the catalogue file is absent instead of
                // creating an empty database.
                conn = new SQLiteConnection("Data Source=" + path + templateFileName + ";Version=3;foreign keys=true; FailIfMissing=True");
                conn.Open();

                var command = new SQLiteCommand("Select * from TemplateWorksheets", conn);
                SQLiteDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // TemplateId serves as both id and reference; 'as string' gives null for a
                    // database null or a non-text value.
                    var id = reader["TemplateId"] as string;
                    var template = new WorkpaperTemplateDetailed
                    {
                        TemplatePath = path + reader["WorkbookName"] +".xlsx",
                        TemplateId = id,
                        Reference = id,
                        Section = new SectionDto { Reference = reader["Section"] as string },
                        Title = reader["LongTitle"] as string,
                        ShortName = reader["ShortTitle"] as string,
                        IsFirm = type == TemplateType.Firm,
                        Commands = reader["Commands"] as string
                    };

                    templates.Add(template);
                }
            }
            catch (Exception ex)
            {
                // If the local database version cant be opened throw an exception. Firm versions return the list read so far.
                if (type == TemplateType.IxsaLia)
                {
                    // A missing IxsaLia catalogue is an error; other types return
                    // whatever rows were read before the failure.
                    throw new Exception("Cannot access file at " + path + templateFileName + ", " + ex.Message + ", " + ex.StackTrace, ex);
                }
                else
                {
                    return templates;
                }
            }
            finally
            {
                // Close errors are swallowed so they cannot replace the returned list or the
                // exception thrown above.
                try { conn?.Close(); }
                catch { }
            }
            return templates;
        }

        public override Task<string> GetWorksheetFilePathAsync(TemplatesHouse house, WorkpaperTemplateDetailed workbook)
        {
            // Local templates carry their file path already, so no lookup is needed; a null
            // template gives an empty string.
            return Task.FromResult(workbook == null ? string.Empty : workbook.TemplatePath);
        }
    }
}
