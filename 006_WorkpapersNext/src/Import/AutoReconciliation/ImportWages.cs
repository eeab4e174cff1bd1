/*
 * Loads wage records for the workbook's file, start date and configured period, sending a dataset
 * id only on Cirrus connections, and writes each record with its fiscal month. Unlike the other
 * imports, any failure is logged as a warning and swallowed, so a wages error never fails the
 * wider import. Link and removal do nothing, and the workbook COM reference is released in
 * finally.
 */
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Import.Utilities;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Workpapers.Central.Model.Payroll;
using Workpapers.Next.Model;

namespace Workpapers.Next.Import.AutoReconciliation
{
    public class ImportWages : IImportCommand
    {
		private readonly WorkbookConfig _config;

		public ImportWages(WorkbookConfig config)
		{
			_config = config;
		}

		public async Task RunOnImport(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection)
		{
			Workbook wb = null;
			try
            {
                wb = ws.Parent as Workbook;
                var svc = ConnectionService.GetActiveConnectionService(wb);
				var fileId = wb.GetRangeValue("Cl_FileId");
				// A dataset id is sent only for the Cirrus connection type; other types get null.
				var datasetId = svc.ApiType == ApiType.Cirrus ? wb.GetRangeValue<string>("Cl_DatasetId") : null;
                var startDate = DateUtils.GetWorkbookStartDate(wb);
				List<Wages> wages = await svc.GetWages(fileId, datasetId, startDate, _config.Period);

				if(wages != null)
				{
					foreach(Wages wage in wages)
					{
						// Writes one record per call, passing its FiscalMonth with it.
						new ModelRepository(ws).WriteObject(wage, wage.FiscalMonth);
					}
				}
			}
			catch(Exception ex)
			{
				Log.Warning(ex, "Error loading wages");
			}
			finally
            {
                ComHelper.ReleaseCom(ref wb, "wb");
            }
		}

		public Task RunOnLink(Worksheet index, Worksheet ws, WorkpaperSelectionResult selection)
        {
			return Task.CompletedTask;
		}

        public Task RunOnRemoval(Worksheet index, Worksheet worksheet, WorkpaperSelectionResult selectionResult, string sortId)
        {
			return Task.CompletedTask;
		}
	}
}
