/*
 * Loads creditors for the workbook's file and configured period from the active connection service
 * and writes the result to the worksheet as one object. The service is resolved first because its
 * ApiType decides whether a dataset id is read from the workbook. Link and removal do nothing, and
 * the workbook COM reference is released even when the fetch throws.
 */
using Microsoft.Office.Interop.Excel;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Import.Utilities;
using Workpapers.Next.Services;
using Workpapers.Next.Utilities;
using System;
using System.Threading.Tasks;
using Workpapers.Next.Model;

namespace Workpapers.Next.Import.AutoReconciliation
{
    public class ImportCreditors : IImportCommand
    {
		private readonly WorkbookConfig _config;

		public ImportCreditors(WorkbookConfig config)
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
				// Only Cirrus connections take a dataset id.
				var datasetId = svc.ApiType == ApiType.Cirrus ? wb.GetRangeValue<string>("Cl_DatasetId") : null;
				var creditors = await svc.GetCreditors(fileId, datasetId, _config.Period);

				// A null result leaves the sheet untouched; exceptions are not caught and
				// propagate after release.
				if(creditors != null)
				{
					new ModelRepository(ws).WriteObject(creditors);
				}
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
