/*
 * Links the workpapers to another accounting-software source through the server's
 * "api/connections/class" routes. It overrides ConnectionService members for the route, images,
 * password need, active-workbook test and visibility. Each fetch builds a route under
 * ConnectionEndpointUrl, lets ApiService fetch and deserialise it, and returns the result
 * unchanged. The trial balance, rental property and ledger fetches each first await a usage event
 * tagged with this ApiType.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Workpapers.Central.Model.Rental;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities.Reporting;
using File = System.IO.File;

namespace Workpapers.Next.Services.Connections
{
    public class ClassConnectionService : ConnectionService
    {
        public override ApiType ApiType => ApiType.Class;

        public override string ConnectionRoute => "class";
        protected override string ImageName => "ClassLogo.png";
        protected override string IconName => "Icon_Class.png";
        protected override DateTime DateImplemented => (new DateTime(2016, 7, 1));

        public override string ConnectionEndpointUrl => "api/connections/class";

        /// <summary>
        /// Reports to the ConnectionService base that this connection needs no user password.
        /// </summary>
        public override bool RequiresUserPassword => false;
        

        public override async Task<IEnumerable<AccountingFileDto>> GetAccountingFiles(string search = null)
        {
            var endPoint = ConnectionEndpointUrl + "/funds";
            var entity = await ApiService.GetHttpResponseAsync<List<AccountingFileDto>>(endPoint);
            return entity;
        }

        public override async Task<ClientDetail> GetClientDetails(Views.FileSources.ConnectionSelectionDetails details)
        {
            // The selected accounting file's FileId is appended as the final path segment.
            var endPoint = ConnectionEndpointUrl + "/funds/" + details.AccountingFile.FileId;
            var client = await ApiService.GetHttpResponseAsync<ClientDetail>(endPoint);
            return client;
        }

        public override async Task<IEnumerable<ITrialBalanceRow>> GetTrialBalance(string fileId, DateTime startDate, DateTime endDate, bool isRefresh)
        {
            // The usage event carries isRefresh and is awaited before the request is made.
            await UsageReporting.ReportAsync(new TrialBalanceConnectionEvent(ApiType, isRefresh));
            // The end date is formatted yyyy-MM-dd as the final segment:
            // .../funds/{fileId}/trial-balance/{endDate}.
            var endPoint = $"{ConnectionEndpointUrl}/funds/{fileId}/trial-balance/{endDate:yyyy-MM-dd}";
            var tb = await ApiService.GetHttpResponseAsync<List<TrialBalanceRow>>(endPoint);
            return tb;
        }

        public override async Task<Rental> GetRentalProperty(string code, string propertyAccountName, DateTime date)
        {
            // Rental lookups are reported with their own event type before the fetch.
            await UsageReporting.ReportAsync(new RentalConnectionEvent(ApiType));

            // The fund code, the property account name and the date (as yyyy-MM-dd) each fill one
            // path segment, and the reply deserialises straight into the Rental model.
            var endPoint = $"{ConnectionEndpointUrl}/funds/{code}/property/{propertyAccountName}/{date:yyyy-MM-dd}";
            var result = await ApiService.GetHttpResponseAsync<Rental>(endPoint);

            return result;
        }

        public override async Task<IEnumerable<LedgerRow>> GetLedgers(string fileId, string accountId, DateTime startDate, DateTime endDate)
        {
            await UsageReporting.ReportAsync(new GeneralLedgerConnectionEvent(ApiType));

            // Here the account id is a path segment rather than a query parameter, followed by the
            // end date as yyyy-MM-dd.
            var endPoint = $"{ConnectionEndpointUrl}/funds/{fileId}/ledger/{accountId}/{endDate:yyyy-MM-dd}";
            var results = await ApiService.GetHttpResponseAsync<List<LedgerRow>>(endPoint);

            return results;
        }

        protected override bool IsActiveConnection(WorkbookConfig config, Microsoft.Office.Interop.Excel.Workbook workbook, string software)
        {
            // This source is treated as active when the software name contains "class" in any
            // letter case.
            return software.Contains("class", StringComparison.InvariantCultureIgnoreCase);
        }

        protected override bool IsDisplayed(ApplicationType applicationType)
        {
            // The connection is visible for both the ConnectedSmsf and Connected product types,
            // with no extra feature flag.
            return applicationType.ProductType == ProductType.ConnectedSmsf ||
                   applicationType.ProductType == ProductType.Connected;
        }
    }
}
