/*
 * Fetches legacy workpaper mappings for a set of records from the API, then downloads the matching
 * Excel templates to temporary files. GetAvailableList posts the records' template values and
 * returns DownloadedWorkpapers entries. DownloadListAsync takes that list and downloads each
 * distinct Id in sequential batches of up to three concurrent requests. DownloadTemplate writes
 * the template DTO and the temp file path back onto every entry that shares that Id. Entries whose
 * download failed keep no Path and are filtered out of the result.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.Model;
using Workpapers.Next.Services;

namespace Workpapers.Next.Utilities.OpeningBalances
{
    public class SheetElements
    {
        public string ExistingSheetId { get; set; }
        public string newSheetId { get; set; }
    }

    /// <summary>
    /// Represents a record downloaded from the API itemised by the combined SchMapping/Worksheet Mapping
    /// </summary>
    public class DownloadedWorkpapers : LegacyDocumentMapper
    {
        /// <summary>
        /// The temporary path location the downloaded template was saved to
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// The full template downloaded
        /// </summary>
        public DTOs.Templates.WorkpaperRecordTemplateV2Dto Template { get; set; }

        /// <summary>
        /// Whether to use the Guid or the OldId
        /// </summary>
        public string CombinedId => OldId == 0 ? Id.ToString() : OldId.ToString();
    }

    public class Services
    {
        private readonly ApiService _apiService;

        private const string LegacyWorksheetsMapperUrl = "api/worksheets/legacyworksheetsmapper";
        /// <summary>
        /// {0} is the workpaper Guid and {1} is the period, which DownloadTemplate formats as
        /// yyyy-MM-dd.
        /// </summary>
        private const string DownloadFileUrl = "api/worksheets/templatewithdownload?id={0}&period={1}";


        public Services()
        {
            _apiService = new ApiService();
        }

        #region FP Functionality

        /// <summary>
        /// Get the workpaper mappings for the templates of the given records
        /// </summary>
        /// <param name="records"></param>
        /// <returns></returns>
        public async Task<IEnumerable<DownloadedWorkpapers>> GetAvailableList(
            IEnumerable<WorkpaperRecord> records)
        {
            // Sends the Template value of every record, in input order, as the string array inside
            // a StandardRequest JSON body.
            var content = new StringContent(JsonConvert.SerializeObject(new StandardRequest<string[]>(records.Select(r => r.Template).ToArray())), Encoding.UTF8,
                "application/json");

            return await _apiService.PostHttpResponseAsync<List<DownloadedWorkpapers>>(LegacyWorksheetsMapperUrl, content);
        }

        public async Task<IEnumerable<DownloadedWorkpapers>> DownloadListAsync(List<DownloadedWorkpapers> workpapers, DateTime period,
            IProgress<double> progress)
        {
            //return empty list
            if (workpapers.IsEmpty())
            {
                return new List<DownloadedWorkpapers>();
            }

            // Distinct means each template is fetched once even when several workpapers share an
            // Id; DownloadTemplate then updates every entry with that Id.
            var pendingList = workpapers.Select(d => d.Id).Distinct().ToList();
            // Progress runs from 10 to 100, and each full batch adds 90/batches. With 7 ids,
            // batches is 2.333, so the loop reports 48.6 and then 87.1 after two batches of three,
            // and the final batch of one reports 100.
            var batches = pendingList.Count() / 3.0;
            var batchcounter = 1;
            progress.Report(10);
            Log.Information($"Total Ids of {pendingList.Count()} to download [{string.Join(",", pendingList)}]");
            // The test is strictly greater than three, so the call after the loop always gets the
            // last one to three ids. For example, 6 ids give one loop batch and then a final batch
            // of three.
            while (pendingList.Count > 3)
            {
                var currentBatch = pendingList.Take(3).ToList();
                pendingList.RemoveRange(0, 3);
                // Batches run one after another; only the ids inside a batch download in parallel.
                await DownloadBatch(workpapers, currentBatch, period);
                progress.Report(batchcounter / batches * 90 + 10);
                batchcounter++;
            }

            await DownloadBatch(workpapers, pendingList, period);
            progress.Report(100);

            //Allow progress bar to finish
            await Task.Delay(50);

            // Failed downloads leave Path unset, so they are dropped here; the result is a lazily
            // evaluated filter over the input list.
            return workpapers.Where(w => !string.IsNullOrEmpty(w.Path));
        }


        private async Task DownloadBatch(List<DownloadedWorkpapers> list, List<Guid> ids,
            DateTime period)
        {
            Log.Information($"Batch download of {ids.Count()} ids [{string.Join(",", ids)}]");
            var tasks = new List<Task>();

            foreach (var id in ids)
            {
                Task task = DownloadTemplate(list, id, period);
                tasks.Add(task);
            }
            // Per-id exceptions are caught inside DownloadTemplate, so WhenAll completes even when
            // some downloads fail.
            await Task.WhenAll(tasks.ToArray());
        }

        private async Task DownloadTemplate(List<DownloadedWorkpapers> list, Guid id, DateTime period)
        {
            Log.Information($"Downloading [{id}] Preparing to  download workpaper template");
            try
            {
                //download the actual template
                var template = await _apiService.GetHttpResponseAsync<DTOs.Templates.WorkpaperRecordTemplateV2Dto>(string.Format(DownloadFileUrl, id, period.ToString("yyyy-MM-dd")));

                if (template != null)
                {
                    Log.Information($"Downloading [{template.Id}] Received download information for {template.Name}. Download Uri at {template.DownloadPath}");
                }

                var client = new WebClient();

                // GetTempFileName creates an empty .tmp file; ChangeExtension only alters the
                // name, so the template is written to a separate .xlsx path beside it.
                var tempfilename = Path.ChangeExtension(Path.GetTempFileName(), "xlsx");

                // If the API returned null, reading DownloadPath throws here and the catch below
                // logs it, leaving these workpapers without a Path.
                await Task.Run(() => client.DownloadFile(new Uri(template.DownloadPath), tempfilename));

                if (template != null)
                {
                    Log.Information($"Downloading [{template.Id}] Downloaded {template.Name} to {tempfilename}");
                }

                // Ids within a batch are distinct, so concurrent tasks write to disjoint entries
                // of the shared list.
                foreach (var workpaper in list.Where(d => d.Id == id))
                {
                    workpaper.Template = template;
                    workpaper.Path = tempfilename;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to download template {id} for {period}", ex);
            }
        }

        #endregion
    }
}
