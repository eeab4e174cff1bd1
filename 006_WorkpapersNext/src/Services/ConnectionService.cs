using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Serilog;
using Workpapers.Central.Model.Creditors;
using Workpapers.Central.Model.Debtors;
using Workpapers.Central.Model.GST;
using Workpapers.Central.Model.Payroll;
using Workpapers.Central.Model.Rental;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Interfaces;
using Workpapers.Next.Model;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Utilities.Reporting;
using Workpapers.Next.Views.FileSources;

namespace Workpapers.Next.Services
{
    /// <summary>
    /// Base of the accounting sources a workbook takes its trial balance from. The API sources
    /// get their files, client details, trial balance and ledgers from the paths below their
    /// ConnectionEndpointUrl unless they override them, in the pattern BGL 360 uses for its funds
    /// (files, files/{fileId}, files/{fileId}/trial-balance/..., files/{fileId}/ledger/...);
    /// sources that read files themselves (SelectsOwnFile) override the file and year members.
    /// </summary>
    public abstract class ConnectionService
    {
        /// <summary>
        /// Every source a workbook can be connected to, in the order they are tested for the
        /// active connection. Excel comes first because choosing it keeps the earlier software
        /// name in Cl_Software. MelrivexService is left out: Cirrus serves the same endpoint and
        /// the panels and refresh only handle Cirrus.
        /// </summary>
        private static IEnumerable<ConnectionService> CreateAll() => new ConnectionService[]
        {
            new ExcelService(),
            new PelvetroService(),
            new ClassConnectionService(),
            new Bgl360Service(),
            new CirrusService(),
            new XeroService(),
            new QboService(),
            new MyobEssentialService(),
            new MyobAccountRightService(),
            new MyWorkpapersService()
        };

        protected ApiService ApiService { get; } = new ApiService();

        public abstract ApiType ApiType { get; }

        /// <summary>
        /// The display name, also stored in Cl_Software, which IsActiveConnection matches on.
        /// </summary>
        public string Name => ApiType.GetDescription();

        /// <summary>
        /// The route of this connection's page on the Smart Workpapers site.
        /// </summary>
        public abstract string ConnectionRoute { get; }

        protected abstract string ImageName { get; }

        protected abstract string IconName { get; }

        /// <summary>
        /// When the connection was implemented; the available connections are listed oldest
        /// first.
        /// </summary>
        protected abstract DateTime DateImplemented { get; }

        public abstract string ConnectionEndpointUrl { get; }

        /// <summary>
        /// Files are searched by the server with the search text instead of filtered locally.
        /// </summary>
        public virtual bool ServerSideFileSearch => false;

        /// <summary>
        /// Each file must be added on the connection's own page of the site before it is listed.
        /// </summary>
        public virtual bool RequiresIndividualFileAdd => false;

        public virtual bool RequiresDates => true;

        /// <summary>
        /// The source picks its file itself (e.g. a local ledger file) instead of listing files.
        /// </summary>
        public virtual bool SelectsOwnFile => false;

        public virtual bool RequiresUserPassword => false;

        protected abstract bool IsActiveConnection(WorkbookConfig config, Workbook workbook, string software);

        protected abstract bool IsDisplayed(ApplicationType applicationType);

        /// <summary>
        /// The source the workbook is connected to, from its file id and software name; null when
        /// none matches.
        /// </summary>
        public static ConnectionService GetActiveConnectionService(Workbook workbook)
        {
            var config = AppState.GetWorkbookConfig(workbook);
            // A workbook never connected has no software name; an empty one lets only the sources
            // that also look at the workbook itself match.
            var software = config.GetSoftwareType(workbook) ?? string.Empty;

            var service = CreateAll().FirstOrDefault(s => s.IsActiveConnection(config, workbook, software));
            Log.Debug("Active connection for {WorkbookName} with software {Software}: {Connection}", workbook?.Name, software, service?.Name);
            return service;
        }

        /// <summary>
        /// The sources offered for the workbook's product, oldest first.
        /// </summary>
        public static IEnumerable<ConnectionService> GetAvailableConnectionServicesForActiveWorkbook(Workbook workbook)
        {
            var config = AppState.GetWorkbookConfig(workbook);

            return CreateAll()
                .Where(s => s.IsDisplayed(config.ApplicationType))
                .OrderBy(s => s.DateImplemented)
                .ToList();
        }

        public virtual AccountingFileDto GetAccountingFile()
        {
            throw new NotImplementedException($"{Name} does not select its own accounting file");
        }

        public virtual AccountingFileDto GetAccountingFile(string fileId)
        {
            throw new NotImplementedException($"{Name} does not select its own accounting file");
        }

        public virtual IEnumerable<IYear> GetYears(string fileId)
        {
            throw new NotImplementedException($"{Name} does not provide accounting years");
        }

        public virtual async Task<IEnumerable<AccountingFileDto>> GetAccountingFiles(string search = null)
        {
            // Without a search every file the connection holds is listed.
            var endpoint = string.IsNullOrEmpty(search)
                ? $"{ConnectionEndpointUrl}/files"
                : $"{ConnectionEndpointUrl}/files?search={Uri.EscapeDataString(search)}";

            return await ApiService.GetHttpResponseAsync<List<AccountingFileDto>>(endpoint);
        }

        public virtual async Task<ClientDetail> GetClientDetails(ConnectionSelectionDetails details)
        {
            var endpoint = $"{ConnectionEndpointUrl}/files/{Uri.EscapeDataString(details.AccountingFile.FileId)}";
            return await ApiService.GetHttpResponseAsync<ClientDetail>(endpoint);
        }

        public Task<ClientDetail> GetClientDetails(AccountingFileDto accountingFile)
        {
            return GetClientDetails(new ConnectionSelectionDetails { ConnectionService = this, AccountingFile = accountingFile });
        }

        /// <summary>
        /// Sources that ask for the user's password get it with the request, in the body so it
        /// stays out of the URL; the others ignore the credentials.
        /// </summary>
        public async Task<ClientDetail> GetClientDetails(ConnectionSelectionDetails details, string username, string password)
        {
            if (!RequiresUserPassword)
            {
                return await GetClientDetails(details);
            }

            var request = new
            {
                Username = username,
                Password = password
            };
            var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

            return await ApiService.PostHttpResponseAsync<ClientDetail>($"{ConnectionEndpointUrl}/files/{Uri.EscapeDataString(details.AccountingFile.FileId)}", content);
        }

        public virtual async Task<IEnumerable<ITrialBalanceRow>> GetTrialBalance(string fileId, DateTime startDate, DateTime endDate, bool isRefresh)
        {
            // Usage is reported before the fetch, so failed requests are still counted.
            await UsageReporting.ReportAsync(new TrialBalanceConnectionEvent(ApiType, isRefresh));

            var endpoint = $"{ConnectionEndpointUrl}/files/{Uri.EscapeDataString(fileId)}/trial-balance/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}";
            return await ApiService.GetHttpResponseAsync<List<TrialBalanceRow>>(endpoint);
        }

        public virtual async Task<IEnumerable<LedgerRow>> GetLedgers(string fileId, string accountId, DateTime startDate, DateTime endDate)
        {
            await UsageReporting.ReportAsync(new GeneralLedgerConnectionEvent(ApiType));

            // As for BGL, the account id goes in the query string, escaped.
            var endpoint = $"{ConnectionEndpointUrl}/files/{Uri.EscapeDataString(fileId)}/ledger/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}?accountId={Uri.EscapeDataString(accountId)}";
            return await ApiService.GetHttpResponseAsync<List<LedgerRow>>(endpoint);
        }

        public virtual Task<Debtors> GetDebtors(string fileId, string datasetId, DateTime date)
        {
            throw new NotImplementedException($"{Name} does not provide debtors");
        }

        public virtual Task<Creditors> GetCreditors(string fileId, string datasetId, DateTime date)
        {
            throw new NotImplementedException($"{Name} does not provide creditors");
        }

        public virtual Task<List<BAS>> GetBAS(string fileId, DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException($"{Name} does not provide BAS figures");
        }

        public virtual Task<List<Wages>> GetWages(string fileId, string datasetId, DateTime startDate, DateTime endDate)
        {
            throw new NotImplementedException($"{Name} does not provide wages");
        }

        public virtual Task<Rental> GetRentalProperty(string code, string propertyAccountName, DateTime date)
        {
            throw new NotImplementedException($"{Name} does not provide rental properties");
        }
    }
}
