/*
 * Connects workbooks to a dataset-based accounting source through the server's connection
 * endpoint, and every data request is scoped by a dataset id as well as, or instead of, a file id.
 * Identity properties tell the shared ConnectionService base how to label, route and detect this
 * source. Data methods build a relative URL or JSON body and pass it to ApiService, which does the
 * actual HTTP work. The trial balance and ledger calls record a usage event before they send the
 * request, so the event is logged even when the request later fails.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Workpapers.Central.Model.Creditors;
using Workpapers.Central.Model.Debtors;
using Workpapers.Central.Model.GST;
using Workpapers.Central.Model.Payroll;
using Workpapers.Central.Model.Tax;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Cirrus;
using Workpapers.Next.DTOs.Cirrus.SourceData;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities.Reporting;
using Workpapers.Next.Views.Cirrus;
using Workpapers.Next.Views.FileSources;

namespace Workpapers.Next.Services.Connections
{
    public class CirrusService : ConnectionService
    {
        public override ApiType ApiType => ApiType.Cirrus;

        public override string ConnectionRoute => "cirrus";

        protected override string ImageName => "ActiveLedger.png";

        protected override string IconName => "Icon_ActiveLedger.png";

        protected override DateTime DateImplemented => new DateTime(2020, 1, 24);

        /// <summary>
        /// The endpoint segment differs from ConnectionRoute, so server calls and site routing use
        /// different paths.
        /// </summary>
        public override string ConnectionEndpointUrl => "api/connections/melrivex";

        public override bool ServerSideFileSearch => true;

        /// <summary>
        /// Matching is a case-sensitive substring test on the software name, so either of the two
        /// product strings in any casing other than the one written here will not activate this
        /// connection.
        /// </summary>
        protected override bool IsActiveConnection(WorkbookConfig config, Microsoft.Office.Interop.Excel.Workbook workbook, string software)
        {
            return software.Contains("Melrivex") ||
                   software.Contains("Active Ledger & Reporting");
        }

        /// <summary>
        /// Hidden only for the ConnectedSmsf product type and shown for every other one.
        /// </summary>
        protected override bool IsDisplayed(ApplicationType applicationType)
        {
            return applicationType.ProductType != ProductType.ConnectedSmsf;
        }

        public override Task<ClientDetail> GetClientDetails(ConnectionSelectionDetails details)
        {
            // Both the accounting file id and the selected dataset id are needed, because client
            // details are resolved from a specific dataset.
            var url = $"{ConnectionEndpointUrl}/clientdetails/from-dataset/?fileId={details.AccountingFile.FileId}&datasetId={details.CirrusDatasetId}";

            return ApiService.GetHttpResponseAsync<ClientDetail>(url);
        }

        public async Task<Source> GetSource(string datasetId)
        {
            return await ApiService.GetHttpResponseAsync<Source>($"{ConnectionEndpointUrl}/source/{datasetId}");
        }

        public async Task<List<DatasetWithIcon>> GetDatasets(Guid fileId)
        {
            return await ApiService.GetHttpResponseAsync<List<DatasetWithIcon>>($"{ConnectionEndpointUrl}/datasets/{fileId}");
        }

        /// <summary>
        /// The date-only ledger overload cannot identify a dataset, so callers must use the
        /// overload that takes datasetId.
        /// </summary>
        public override Task<IEnumerable<LedgerRow>> GetLedgers(string fileId, string accountId, DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This base overload always throws, so trial balances for this source must go through the
        /// overload that takes datasetId and comparativeDatasetId.
        /// </summary>
        public override Task<IEnumerable<ITrialBalanceRow>> GetTrialBalance(string fileId, DateTime startDate, DateTime endDate, bool isRefresh)
        {
            throw new NotImplementedException("Active Ledger & Reporting requires a dataset id and comparative dataset id");
        }

        public async Task<IEnumerable<ITrialBalanceRow>> GetTrialBalance(string fileId, DateTime startDate, DateTime endDate, string datasetId, string comparativeDatasetId, bool isRefresh, bool isFullRefresh)
        {
            // The anonymous object is serialised as the PUT body, so its property names become the
            // JSON field names that the server reads.
            var request = new
            {
                FileId = fileId,
                StartDate = startDate,
                EndDate = endDate,
                DatasetId = datasetId,
                ComparativeDatasetId = comparativeDatasetId,
                FullRefresh = isFullRefresh
            };

            var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

            await UsageReporting.ReportAsync(new TrialBalanceConnectionEvent(ApiType, isRefresh));

            return await ApiService.PutHttpResponseAsync<List<TrialBalanceRow>>(ConnectionEndpointUrl + "/trialbalance", content);
        }

        /// <summary>
        /// Builds a GET URL. For example, startDate 1 July 2023 with a null endDate appends only
        /// "&amp;startDate=2023-07-01", and the server then applies its own default for the missing
        /// end.
        /// </summary>
        public async Task<IEnumerable<LedgerRow>> GetLedgers(string fileId, string datasetId, string accountId, DateTime? startDate, DateTime? endDate, bool includeApiLedgers)
        {
            // Spelled out in lowercase because interpolating a bool directly would produce "True"
            // or "False".
            var includeLedgers = includeApiLedgers ? "true" : "false";
            var uriBuilder = new StringBuilder($"{ConnectionEndpointUrl}/ledger/{datasetId}?fileId={fileId}&accountId={accountId}&includeApiLedgers={includeLedgers}");

            if (startDate != null)
            {
                uriBuilder.Append($"&startDate={startDate:yyyy-MM-dd}");
            }

            if (endDate != null)
            {
                uriBuilder.Append($"&endDate={endDate:yyyy-MM-dd}");
            }

            await UsageReporting.ReportAsync(new GeneralLedgerConnectionEvent(ApiType));

            return await ApiService.GetHttpResponseAsync<List<LedgerRow>>(uriBuilder.ToString());
        }

        /// <summary>
        /// The server wraps the journal URL in a StandardResponse, and only its Data value is
        /// returned to the caller.
        /// </summary>
        public async Task<string> GetAddJournalUrl(string fileId, string datasetId)
        {
            var uri = $"{ConnectionEndpointUrl}/journal-url?fileId={fileId}&datasetId={datasetId}";
            var response = await ApiService.GetHttpResponseAsync<StandardResponse<string>>(uri);

            return response.Data;
        }

        /// <summary>
        /// The URL is built from datasetId and date alone, and the fileId argument is not sent.
        /// </summary>
        public override async Task<Debtors> GetDebtors(string fileId, string datasetId, DateTime date)
        {
            var endpoint = $"{ConnectionEndpointUrl}/debtors?datasetId={datasetId}&date={date:yyyy-MM-dd}";
            return await ApiService.GetHttpResponseAsync<Debtors>(endpoint);
        }

        public override async Task<Creditors> GetCreditors(string fileId, string datasetId, DateTime date)
        {
            var endpoint = $"{ConnectionEndpointUrl}/creditors?datasetId={datasetId}&date={date:yyyy-MM-dd}";
            return await ApiService.GetHttpResponseAsync<Creditors>(endpoint);
        }

        /// <summary>
        /// Dates go out as yyyy-MM-dd, and the dataset rather than the file selects which payroll
        /// data is returned.
        /// </summary>
        public override async Task<List<Wages>> GetWages(string fileId, string datasetId, DateTime startDate, DateTime endDate)
        {
            var endpoint = $"{ConnectionEndpointUrl}/wages?datasetId={datasetId}&startDate={startDate:yyyy-MM-dd}&endDate={endDate:yyyy-MM-dd}";
            return await ApiService.GetHttpResponseAsync<List<Wages>>(endpoint);
        }

        public async Task<List<TaxonomyReportRow>> GetTaxonomy(string fileId, string datasetId, DateTime startDate, DateTime endDate)
        {
            var endpoint = $"{ConnectionEndpointUrl}/taxonomy?datasetId={datasetId}&startDate={startDate:yyyy-MM-dd}&endDate={endDate:yyyy-MM-dd}";
            return await ApiService.GetHttpResponseAsync<List<TaxonomyReportRow>>(endpoint);
        }
    }
}
