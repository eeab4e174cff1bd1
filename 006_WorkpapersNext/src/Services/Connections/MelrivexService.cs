using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Workpapers.Central.Model.Debtors;
using Workpapers.Central.Model.Payroll;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities.Reporting;
using Workpapers.Next.Views.FileSources;
using Workpapers.Next.Views.Melrivex;
using Workpapers.Next.DTOs.MelrivexCirrus;
using Workpapers.Central.Model.Creditors;
using Source = Workpapers.Next.DTOs.MelrivexCirrus.Source;

namespace Workpapers.Next.Services.Connections
{
  public class MelrivexService : ConnectionService
  {
    public override ApiType ApiType => ApiType.Melrivex;
    public override string ConnectionRoute => "melrivex";
    protected override string ImageName => "Melrivex.png";
    protected override string IconName => "Icon_Melrivex.png";
    protected override DateTime DateImplemented => new DateTime(2020, 1, 24);
    public override string ConnectionEndpointUrl => "api/connections/melrivex";
    public override bool ServerSideFileSearch => true;

    /// <summary>
    /// Matches only when the software string contains "Melrivex"; a null software string throws.
    /// </summary>
    protected override bool IsActiveConnection(WorkbookConfig config, Workbook workbook, string software) =>
        software.Contains("Melrivex");

    protected override bool IsDisplayed(ApplicationType applicationType) => 
      applicationType.ProductType != ProductType.ConnectedSmsf;

    /// <summary>
    /// Get's a client's client details from the API.
    /// </summary>
    public override Task<ClientDetail> GetClientDetails(ConnectionSelectionDetails details)
    {
      // Client details are looked up by dataset, so CirrusDatasetId must already be set in
      // details, as LoadCommand does.
      var url = $"{ConnectionEndpointUrl}/clientdetails/from-dataset/?fileId={details.AccountingFile.FileId}&datasetId={details.CirrusDatasetId}";
      return ApiService.GetHttpResponseAsync<ClientDetail>(url);
    }

    /// <summary>
    /// Get CirrusSource.
    /// </summary>
    public async Task<Source> GetSource(string datasetId)
    {
      return await ApiService.GetHttpResponseAsync<Source>($"{ConnectionEndpointUrl}/source/{datasetId}");
    }

    /// <summary>
    /// Request to get datasets from API.
    /// </summary>
    public async Task<List<DatasetWithIcon>> GetDatasets(Guid fileId)
    {
      return await ApiService.GetHttpResponseAsync<List<DatasetWithIcon>>($"{ConnectionEndpointUrl}/datasets/{fileId}");
    }

    /// <summary>
    /// Melrivex does not use this method, it is unsupported.
    /// See MelrivexService.GetTrialBalance
    /// </summary>
    public override Task<IEnumerable<LedgerRow>> GetLedgers(string fileId, string accountId, DateTime startDate, DateTime endDate)
    {
      // This overload always throws; Melrivex ledgers need a dataset id, so use the overload
      // below.
      throw new NotImplementedException();
    }

    /// <summary>
    /// Melrivex does not use this method, it is unsupported.
    /// See MelrivexService.GetTrialBalance
    /// </summary>
    public override Task<IEnumerable<ITrialBalanceRow>> GetTrialBalance(string fileId, DateTime startDate, DateTime endDate, bool isRefresh)
    {
      // Always throws; callers must use the overload that takes dataset and comparative dataset
      // ids.
      throw new NotImplementedException("Melrivex requires a dataset id and comparative dataset id");
    }

    /// <summary>
    /// Get Melrivex's TrialBalance from the server-side (uses full Cirrus download).
    /// </summary>
    public async Task<IEnumerable<ITrialBalanceRow>> GetTrialBalance(string fileId, DateTime startDate, DateTime endDate, string datasetId, string comparativeDatasetId, bool isRefresh, bool isFullRefresh)
    {
      // The anonymous property names become the JSON keys of the request body, so renaming a
      // parameter changes what is sent.
      var values = new
      {
        fileId,
        startDate,
        endDate,
        datasetId,
        comparativeDatasetId,
        isFullRefresh
      };
      var content = new StringContent(JsonConvert.SerializeObject(values),
          Encoding.UTF8, "application/json");
      // Usage is reported before the request, so a request that then fails is still counted.
      await UsageReporting.ReportAsync(new TrialBalanceConnectionEvent(ApiType, isRefresh));
      return await ApiService.PutHttpResponseAsync<List<TrialBalanceRow>>(ConnectionEndpointUrl + "/trialbalance", content);
    }

    /// <summary>
    /// Get's the ledgers from a client's file.
    /// </summary>
    public async Task<IEnumerable<LedgerRow>> GetLedgers(string fileId, string datasetId, string accountId, DateTime? startDate, DateTime? endDate, bool includeApiLedgers)
    {
      var apiConnections = includeApiLedgers ? "true" : "false";
      var uriBuilder = new StringBuilder($"{ConnectionEndpointUrl}/ledger/{datasetId}?fileId={fileId}&accountId={accountId}&includeApiLedgers={apiConnections}");
      // Missing dates are left out of the query, so the request carries no bound for that side.
      if (startDate.HasValue)
      {
        // The yyyy-MM-dd format drops the time of day, so 2021-06-30 15:00 is sent as 2021-06-30.
        uriBuilder.Append($"&startDate={startDate.Value:yyyy-MM-dd}");
      }
      if (endDate.HasValue)
      {
        uriBuilder.Append($"&endDate={endDate.Value:yyyy-MM-dd}");
      }
      await UsageReporting.ReportAsync(new GeneralLedgerConnectionEvent(ApiType));
      return await ApiService.GetHttpResponseAsync<List<LedgerRow>>(uriBuilder.ToString());
    }

    /// <summary>
    /// Get's the add-journal URL from the API.
    /// </summary>
    public async Task<string> GetAddJournalUrl(string fileId, string datasetId)
    {
      var uriBuilder = new StringBuilder($"{ConnectionEndpointUrl}/journal-url?fileId={fileId}&datasetId={datasetId}");

      var response = await ApiService.GetHttpResponseAsync<StandardResponse<string>>(uriBuilder.ToString());
      // Only the Data field of the wrapped response is returned to the caller.
      return response.Data;
    }

    /// <summary>
    /// Gets the debtors model from Cirrus
    /// </summary>
    public override async Task<Debtors> GetDebtors(string fileId, string datasetId, DateTime date)
    {
      // fileId is not sent; the dataset id alone selects the data, and the date is sent as
      // yyyy-MM-dd.
      var uriBuilder = $"{ConnectionEndpointUrl}/debtors?datasetId={datasetId}&date={date:yyyy-MM-dd}";
      return await ApiService.GetHttpResponseAsync<Debtors>(uriBuilder);
    }

    /// <summary>
    /// Get creditors
    /// </summary>
    public override async Task<Creditors> GetCreditors(string fileId, string datasetId, DateTime date)
    {
      var uriBuilder = $"{ConnectionEndpointUrl}/creditors?datasetId={datasetId}&date={date:yyyy-MM-dd}";
      return await ApiService.GetHttpResponseAsync<Creditors>(uriBuilder);
    }

    /// <summary>
    /// Get the wage list from Cirrus w/ datasetId
    /// </summary>
    public override async Task<List<Wages>> GetWages(string fileId, string datasetId, DateTime startDate, DateTime endDate)
    {
      // fileId is not sent; both dates go as yyyy-MM-dd, so their time parts are dropped.
      var uriBuilder = $"{ConnectionEndpointUrl}/wages?datasetId={datasetId}&startDate={startDate:yyyy-MM-dd}&endDate={endDate:yyyy-MM-dd}";
      return await ApiService.GetHttpResponseAsync<List<Wages>>(uriBuilder);
    }
  }
}
