using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Workpapers.Central.Model.Debtors;
using Workpapers.Central.Model.Payroll;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Interfaces;
using Workpapers.Next.Model;
using Workpapers.Next.PelvetroServices;
using Workpapers.Next.PelvetroServices.Model;
using static Workpapers.Next.PelvetroServices.PelvetroVb6;
using Workpapers.Next.Utilities.Reporting;
using Workpapers.Next.Views.FileSources;
using Workpapers.Central.Model.Creditors;

namespace Workpapers.Next.Services.Connections
{
  public class PelvetroService : ConnectionService
  {
    /// <summary>
    /// Builds a new service for each call from a path; for Pelvetro the fileId is the path of the
    /// local ledger file.
    /// </summary>
    private static PelvetroServices.PelvetroService GetService(string path) => 
      new PelvetroServices.PelvetroService(path);
    /// <summary>
    /// The XPA DLL is used unless app state disables it.
    /// </summary>
    private static bool UseXpaDll => !AppState.DisableXpaDll;
    public override ApiType ApiType => ApiType.Pelvetro;
    /// <summary>
    /// Pelvetro has no site route, so reading this property always throws.
    /// </summary>
    public override string ConnectionRoute => throw new ArgumentException("Pelvetro connections are not managed through the Smart Workpapers site.");
    // Gets the image that appears in image list in Data Source Connections View
    protected override string ImageName => "Pelvetro.png";
    protected override string IconName => "Icon_Pelvetro.png";
    // Defines when the connection was implemented, so we can show users what went before it, so they don't choose a newer source and can't access data.
    protected override DateTime DateImplemented => new DateTime(2017, 12, 18);

    public override bool RequiresIndividualFileAdd => false;
    public override bool RequiresDates => false;

    public override bool SelectsOwnFile => true;

    /// <summary>
    /// Ledger files are read locally, so reading this URL always throws.
    /// </summary>
    public override string ConnectionEndpointUrl => throw new ArgumentException("Pelvetro does not require an API connection.");

    public override AccountingFileDto GetAccountingFile()
    {
      // With no file id, the ledger file path is found locally, honouring the XPA DLL setting.
      var service = GetService(GetLedgerFilePath(UseXpaDll));
      return service.GetAccountingFile();
    }

    public override AccountingFileDto GetAccountingFile(string fileId)
    {
      var service = GetService(fileId);
      return service.GetAccountingFile();
    }

    public override IEnumerable<IYear> GetYears(string fileId)
    {
      var service = GetService(fileId);
      return service.GetYears();
    }

    public override Task<IEnumerable<AccountingFileDto>> GetAccountingFiles(string search = null) =>
      throw new NotImplementedException("Pelvetro APS provides it's own access to accounting files");
    public override Task<ClientDetail> GetClientDetails(ConnectionSelectionDetails details)
    {
      var service = GetService(details.AccountingFile.FileId);
      var retrieveClientDetail = service.GetClientDetail();
      // The work runs synchronously, so the returned Task is already complete.
      return Task.FromResult(retrieveClientDetail);
    }
    public override async Task<IEnumerable<ITrialBalanceRow>> GetTrialBalance(string fileId, DateTime startDate, DateTime endDate, bool isRefresh)
    {
      await UsageReporting.ReportAsync(new TrialBalanceConnectionEvent(ApiType, isRefresh));
      var service = GetService(fileId);
      // The base overload always uses the default XpaImportMode; use the overload below to choose
      // one.
      return service.GetTrialBalance(startDate, endDate, default(XpaImportMode));
    }

    /// <summary>
    /// Get's an enhanced trial balance, which uses data from the ledger.
    /// </summary>
    public async Task<IEnumerable<ITrialBalanceRow>> GetTrialBalance(string fileId, DateTime startDate, DateTime endDate, XpaImportMode xpaImportMode, bool isRefresh)
    {
      await UsageReporting.ReportAsync(new TrialBalanceConnectionEvent(ApiType, isRefresh));
      var service = GetService(fileId);
      return service.GetTrialBalance(startDate, endDate, xpaImportMode);
    }
    public override async Task<IEnumerable<LedgerRow>> GetLedgers(string fileId, string accountId, DateTime startDate, DateTime endDate)
    {
      await UsageReporting.ReportAsync(new GeneralLedgerConnectionEvent(ApiType));
      var service = GetService(fileId);
      return service.GetLedgers(accountId, startDate, endDate);
    }
    // The Pelvetro connection is matched when the file is already open and we check the workbook structure
    protected override bool IsActiveConnection(WorkbookConfig config, Workbook workbook, string software) => 
      config.ApplicationType.ProductType == ProductType.XPA 
      || software.Contains("Pelvetro") 
      || software.Contains("XPA");
    protected override bool IsDisplayed(ApplicationType applicationType) => 
      applicationType.ProductType != ProductType.ConnectedSmsf;
  }
}
