/*
 * Downloads workpaper templates for a reporting period into temporary .xlsx files.
 * DownloadListAsync removes duplicate ids and splits them into batches of three. For each batch,
 * DownloadBatch starts DownloadTemplate for every id at once and waits for all of them.
 * DownloadTemplate asks the API for the template's details and download address, streams the file
 * to disk, then writes the details and path into every DownloadedTemplate in the shared list with
 * that id. Progress moves from 10 to 100, and only entries that received a file are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.Services;

namespace Workpapers.Next.Utilities.AutoInserts
{
    public class AutoInsertServices
    {
        /// <summary>
        /// Used for the JSON API calls; the file bytes themselves go through the shared static
        /// HttpClient below.
        /// </summary>
        private readonly ApiService _apiService;
        private const string DownloadFileUrl = @"api/worksheets/templatewithdownload?id={0}&period={1}";
        private const string SectionUrl = @"api/sections/byproductnumber/{0}";
        
        public AutoInsertServices()
        {
            _apiService = new ApiService();
        }

        public async System.Threading.Tasks.Task<List<SectionDto>> GetSections(int productId) =>
            await _apiService.GetHttpResponseAsync<List<SectionDto>>(string.Format(SectionUrl, productId));
        
        /// <summary>
        /// Returns one entry per input id, so an id passed twice gives two entries with the same
        /// file path. Ids whose download failed or was skipped are left out. An empty list returns
        /// at once without reporting progress.
        /// </summary>
        public async System.Threading.Tasks.Task<List<Model.DownloadedTemplate>> DownloadListAsync(List<Guid> ids, DateTime period, IProgress<double> progress, bool skipTemplatesThatDoNotRollOver = false)
        {
            if (ids.IsEmpty())
                return new List<Model.DownloadedTemplate>();

            List<Model.DownloadedTemplate> workpapers = ids.Select(i => new Model.DownloadedTemplate { Id = i }).ToList();
            // Only distinct ids are downloaded; the full list above keeps duplicates so each of
            // the caller's entries can be filled.
            List<Guid> pendingList = ids.Distinct().ToList();

            double batches = pendingList.Count / 3.0;
            int batchCounter = 1;
            progress.Report(10);
            Log.Information("Total of {PendingListCount} distinct templates to download [{@PendingList}]", pendingList.Count, pendingList);

            // Takes three ids at a time while more than three remain; the final one to three ids
            // go in the call after the loop, so three or fewer ids give a single batch.
            while (pendingList.Count > 3)
            {
                List<Guid> c = pendingList.Take(3).ToList();
                pendingList.RemoveRange(0, 3);

                await DownloadBatch(workpapers, c, period, skipTemplatesThatDoNotRollOver);
                // Example: 10 distinct ids give batches = 3.33; the loop runs three batches and
                // reports 37, 64 and 91, then the last id is fetched and 100 is reported.
                progress.Report((((batchCounter / batches) * 90) + 10)  );
                batchCounter++;
            }

            await DownloadBatch(workpapers, pendingList, period, skipTemplatesThatDoNotRollOver);
            progress.Report(100);
            await System.Threading.Tasks.Task.Delay(50);
            // Entries without a Path are those whose download failed or was skipped for not
            // rolling over.
            return workpapers.Where(w => !string.IsNullOrEmpty(w.Path)).ToList();            
        }
        
        private async System.Threading.Tasks.Task DownloadBatch(List<Model.DownloadedTemplate> list, List<Guid> ids,
            DateTime period,
            bool skipTemplatesThatDoNotRollOver)
        {
            Log.Information("Batch download of {IdCount} ids [{@Ids}]", ids.Count, ids);
            // DownloadTemplate catches and logs its own exceptions, so one failed id does not stop
            // the others in this batch or later batches.
            await System.Threading.Tasks.Task.WhenAll(ids.Select(id => DownloadTemplate(list, id, period, skipTemplatesThatDoNotRollOver)).ToArray());
        }

        /// <summary>
        /// Shared by every instance and call, so all parallel downloads reuse one client.
        /// </summary>
        private static readonly System.Net.Http.HttpClient HttpClient =  new System.Net.Http.HttpClient();

        private async System.Threading.Tasks.Task DownloadTemplate(List<Model.DownloadedTemplate> list, Guid id,  DateTime period, bool skipTemplatesThatDoNotRollOver)
        {
            Log.Information("Downloading [{Id}] Preparing to  download workpaper template", id);
            try
            { 
                WorkpaperRecordTemplateV2Dto template =
                    await _apiService.GetHttpResponseAsync<WorkpaperRecordTemplateV2Dto>(
                        string.Format(DownloadFileUrl, id, period.ToString("yyyy-MM-dd")));
                if (template != null)
                    Log.Information("Downloading [{TemplateId}] Received download information for {TemplateName}. Download Uri at {DownloadPath}", template.Id, template.Title, template.DownloadPath);

                // With the skip flag set, templates marked not to roll over return here before any
                // file is written, so they keep no Path and are dropped from the result.
                if (template.RollOverOption == RollOverOption.DoNotRollOver & skipTemplatesThatDoNotRollOver) return;

                // Each template gets a new temporary file path with an .xlsx extension; nothing
                // here deletes it.
                string tempfilename = FileUtils.GetTempFilePathWithExtension("xlsx");

                System.Net.Http.HttpRequestMessage request = new
                    System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get,
                        new Uri(template.DownloadPath));

                // ResponseHeadersRead returns once the headers arrive, so the body is read below
                // as a stream instead of being buffered whole in memory.
                System.Net.Http.HttpResponseMessage response = await HttpClient.SendAsync(request,
                    System.Net.Http.HttpCompletionOption.ResponseHeadersRead);

                // A non-success status throws here and lands in the catch, so nothing is recorded
                // for this id.
                response.EnsureSuccessStatusCode();
                using (System.IO.Stream contentStream = await response.Content.ReadAsStreamAsync())
                using (System.IO.FileStream fileStream = new System.IO.FileStream(tempfilename, System.IO.FileMode.Create, System.IO.FileAccess.Write,
                    System.IO.FileShare.None, 1024000, true))
                {
                    byte[] buffer = new byte[1024000];
                    bool isMoreToRead = true;

                    // Copies in chunks of up to 1,024,000 bytes until ReadAsync returns 0, which
                    // marks the end of the body.
                    while (isMoreToRead)
                    {
                        int read = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                        if (read == 0)
                            isMoreToRead = false;
                        else
                            await fileStream.WriteAsync(buffer, 0, read);
                    }

                    await fileStream.FlushAsync();
                }
                
                Log.Information("Downloading [{TemplateId}] Downloaded {TemplateName} to {TempFileName}", template.Id, template.Title, tempfilename);

                // Fills every entry with this id, so duplicates in the caller's list all share the
                // same template details and file.
                foreach (Model.DownloadedTemplate w in list.Where(d => d.Id == id))
                {
                    w.Template = template;
                    w.Path = tempfilename;
                }
                
            }
            catch (Exception e)
            {
                // Errors are only logged, not rethrown; the entries for this id keep a null Path.
                Log.Error(e, "Failed to download template {TemplateId} for {Period}", id, period);
            }
        }
    }
}
