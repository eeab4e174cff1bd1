/*
 * Links the workpapers to one accounting-software source through the server's
 * "api/connections/bgl360" routes. Overrides of the ConnectionService base supply this source's
 * route, images, active-workbook test and visibility rule. Each data method builds a route under
 * ConnectionEndpointUrl and returns whatever ApiService.GetHttpResponseAsync deserialises. The
 * trial balance and ledger fetches first await a usage event tagged with this ApiType, and only
 * then request data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities.Reporting;
using File = System.IO.File;

namespace Workpapers.Next.Services.Connections
{
    public class Bgl360Service : ConnectionService
    {
        public override ApiType ApiType => ApiType.Bgl360;

        public override string ConnectionRoute => "bgl360";
        protected override string ImageName => "Bgl360.png";
        protected override string IconName => "Icon_Bgl360.png";
        protected override DateTime DateImplemented => (new DateTime(2018, 8, 10));

        public override string ConnectionEndpointUrl => "api/connections/bgl360";

        public override async Task<IEnumerable<AccountingFileDto>> GetAccountingFiles(string search = null)
        {
            // Funds are returned from the server as accounting files.
            var endPoint = ConnectionEndpointUrl + "/funds";
            var entity = await ApiService.GetHttpResponseAsync<List<AccountingFileDto>>(endPoint);
            return entity;
        }

        public override async Task<ClientDetail> GetClientDetails(Views.FileSources.ConnectionSelectionDetails details)
        {
            // The chosen accounting file's FileId becomes the last path segment.
            var endPoint = ConnectionEndpointUrl + "/funds/" + details.AccountingFile.FileId;
            var client = await ApiService.GetHttpResponseAsync<ClientDetail>(endPoint);
            return client;
        }

        public override async Task<IEnumerable<ITrialBalanceRow>> GetTrialBalance(string fileId, DateTime startDate, DateTime endDate, bool isRefresh)
        {
            // The event carries isRefresh, and it is awaited before the request is built, so
            // reporting always happens before the fetch.
            await UsageReporting.ReportAsync(new TrialBalanceConnectionEvent(ApiType, isRefresh));
            // Both bounds go into the path as yyyy-MM-dd, giving
            // .../funds/{fileId}/trial-balance/{start}/{end}.
            var endPoint = $"{ConnectionEndpointUrl}/funds/{fileId}/trial-balance/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}";
            var tb = await ApiService.GetHttpResponseAsync<List<TrialBalanceRow>>(endPoint);
            return tb;
        }

        public override async Task<IEnumerable<LedgerRow>> GetLedgers(string fileId, string accountId, DateTime startDate, DateTime endDate)
        {
            await UsageReporting.ReportAsync(new GeneralLedgerConnectionEvent(ApiType));

            // The account id travels in the query string, so it is escaped: an id such as "1/2 A"
            // becomes "1%2F2%20A" and cannot split the path or the query.
            var account = Uri.EscapeDataString(accountId);

            var endpoint = $"{ConnectionEndpointUrl}/funds/{fileId}/ledger/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}?accountId={account}";
            var results = await ApiService.GetHttpResponseAsync<List<LedgerRow>>(endpoint);

            return results;
        }

        protected override bool IsActiveConnection(WorkbookConfig config, Microsoft.Office.Interop.Excel.Workbook workbook, string software)
        {
            // This source is treated as active when the software name contains "bgl" in any letter
            // case.
            return software.Contains("bgl", StringComparison.InvariantCultureIgnoreCase);
        }

        protected override bool IsDisplayed(ApplicationType applicationType)
        {
            // The connection is shown only for the ConnectedSmsf product type, and only while
            // AppState.BglEnabled is true.
            return applicationType.ProductType == ProductType.ConnectedSmsf && AppState.BglEnabled;
        }
    }
}
