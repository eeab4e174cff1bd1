using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Serilog;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;

namespace Workpapers.Next.Repositories
{
    // templates from the web service
    internal class CloudWorksheetRepository : WorksheetRepository
    {
        private const string TemplatesUrl = "api/worksheets/byproductnumber/{0}?period={1}";
        private const string MappingsUrl = "api/worksheets/archivedmappings";
        private const string DownloadFileUrl = "api/worksheets/templatewithdownload?id={0}&period={1}";

        /// <summary>
        /// Template files are public downloads, so they are fetched without the API's token.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly ApiService _apiService;

        public CloudWorksheetRepository(ApiService apiService)
        {
            _apiService = apiService;
        }

        public override async Task LoadAvailableWorksheetsAsync(TemplatesHouse house)
        {
            try
            {
                var worksheets = await _apiService.GetHttpResponseAsync<List<WorkpaperTemplateDetailed>>(string.Format(TemplatesUrl, house.ProductNumber, house.PeriodSQL));
                house.Mappings = await GetMappingsAsync();

                house.Worksheets = (worksheets ?? new List<WorkpaperTemplateDetailed>()).OrderBy(w => w.Reference).ThenBy(w => w.Title).ToList();
            }
            catch (Exception ex)
            {
                // As for local files: null worksheets with ErrorLoadingWorksheets show that loading
                // failed, as opposed to an empty list.
                Log.Error(ex, "Unable to load cloud worksheets for {HouseId}", house.Id);
                house.Worksheets = null;
                house.ErrorLoadingWorksheets = "Unable to load cloud worksheets: " + ex.Message;
            }
            finally
            {
                house.OnWorksheetsLoaded(EventArgs.Empty);
            }
        }

        /// <summary>
        /// The replacements of archived templates only help auto-inserts find a current template,
        /// so failing to get them leaves the list empty instead of failing the catalogue.
        /// </summary>
        private async Task<List<ArchivedWorkpaperRecordTemplateMappingLightDto>> GetMappingsAsync()
        {
            try
            {
                return await _apiService.GetHttpResponseAsync<List<ArchivedWorkpaperRecordTemplateMappingLightDto>>(MappingsUrl)
                       ?? new List<ArchivedWorkpaperRecordTemplateMappingLightDto>();
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Unable to load archived template mappings");
                return new List<ArchivedWorkpaperRecordTemplateMappingLightDto>();
            }
        }

        /// <summary>
        /// Downloads the template's file for the house's period into a temporary .xlsx; a template
        /// already downloaded in this session is reused while its file is still there.
        /// </summary>
        public override async Task<string> GetWorksheetFilePathAsync(TemplatesHouse house, WorkpaperTemplateDetailed templateDetailed)
        {
            if (templateDetailed == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(templateDetailed.TemplatePath) && File.Exists(templateDetailed.TemplatePath))
            {
                return templateDetailed.TemplatePath;
            }

            var template = await _apiService.GetHttpResponseAsync<WorkpaperRecordTemplateV2Dto>(string.Format(DownloadFileUrl, templateDetailed.Id, house.PeriodSQL));
            if (string.IsNullOrEmpty(template?.DownloadPath))
            {
                throw new Exception($"No download is available for the template {templateDetailed.Title}.");
            }

            Log.Information("Downloading [{TemplateId}] {TemplateName} from {DownloadPath}", template.Id, template.Title, template.DownloadPath);

            var tempFileName = FileUtils.GetTempFilePathWithExtension("xlsx");
            using (var response = await HttpClient.GetAsync(new Uri(template.DownloadPath), HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                using (var contentStream = await response.Content.ReadAsStreamAsync())
                using (var fileStream = new FileStream(tempFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    await contentStream.CopyToAsync(fileStream);
                }
            }

            Log.Information("Downloading [{TemplateId}] Downloaded {TemplateName} to {TempFileName}", template.Id, template.Title, tempFileName);

            templateDetailed.TemplatePath = tempFileName;
            return tempFileName;
        }
    }
}
