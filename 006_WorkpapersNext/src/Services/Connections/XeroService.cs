/*
 * Defines a server-backed accounting connection and overrides the debtor, creditor, BAS and wage
 * fetches. Each fetch builds a GET URL keyed by fileId alone, with dates formatted as yyyy-MM-dd,
 * and ApiService deserialises the response into the central model types. The datasetId parameter
 * required by the shared signatures is accepted but not sent. Detection is a case-sensitive
 * substring match on the software name, and the connection is hidden for the ConnectedSmsf product
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workpapers.Next.Common;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Properties;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities.Reporting;
using Workpapers.Next.DTOs;
using Workpapers.Central.Model.Debtors;
using Workpapers.Central.Model.Creditors;
using Workpapers.Central.Model.GST;
using Workpapers.Central.Model.Payroll;

namespace Workpapers.Next.Services.Connections
{
    public class XeroService : ConnectionService
    {
        public override ApiType ApiType => ApiType.Xero;

        public override string ConnectionRoute => "xero";

        protected override string ImageName => "Xero.png";

        protected override string IconName => "Icon_Xero.jpg";

        protected override DateTime DateImplemented => new DateTime(2017, 12, 16);

        public override string ConnectionEndpointUrl => "api/connections/xero";

        public override async Task<Debtors> GetDebtors(string fileId, string datasetId, DateTime date)
        {
            // Debtor and creditor requests take a single as-at date instead of a range.
            var endpoint = $"{ConnectionEndpointUrl}/debtors?fileId={fileId}&date={date:yyyy-MM-dd}";

			return await ApiService.GetHttpResponseAsync<Debtors>(endpoint);
        }

        public override async Task<Creditors> GetCreditors(string fileId, string datasetId, DateTime date)
        {
            var endpoint = $"{ConnectionEndpointUrl}/creditors?fileId={fileId}&date={date:yyyy-MM-dd}";

			return await ApiService.GetHttpResponseAsync<Creditors>(endpoint);
        }

        /// <summary>
        /// Business activity statement data is requested over the given start and end dates, for
        /// example startDate=2023-07-01&amp;endDate=2023-09-30 for one quarter.
        /// </summary>
        public override async Task<List<BAS>> GetBAS(string fileId, DateTime startDate, DateTime endDate)
        {
			var endpoint = $"{ConnectionEndpointUrl}/bas?fileId={fileId}&startDate={startDate:yyyy-MM-dd}&endDate={endDate:yyyy-MM-dd}";

			return await ApiService.GetHttpResponseAsync<List<BAS>>(endpoint);
        }

        public override async Task<List<Wages>> GetWages(string fileId, string datasetId, DateTime startDate, DateTime endDate)
        {
            // Wages are requested over a date range for the file. The datasetId argument is
            // ignored here, unlike the dataset-based services.
            var endpoint = $"{ConnectionEndpointUrl}/wages?fileId={fileId}&startDate={startDate:yyyy-MM-dd}&endDate={endDate:yyyy-MM-dd}";
			return await ApiService.GetHttpResponseAsync<List<Wages>>(endpoint);
        }

		protected override bool IsActiveConnection(WorkbookConfig config, Microsoft.Office.Interop.Excel.Workbook workbook, string software)
		{
			return software.Contains("Xero");
		}

        protected override bool IsDisplayed(ApplicationType applicationType)
        {
            return applicationType.ProductType != ProductType.ConnectedSmsf;
        }
    }
}
