/*
 * Defines a server-backed accounting connection whose detection lowercases the workbook's software
 * name before matching, so any casing of the product name is accepted. Files for this source must
 * be added one at a time, as RequiresIndividualFileAdd is true. The connection is hidden for the
 * ConnectedSmsf product type.
 */
using System;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;

namespace Workpapers.Next.Services.Connections
{
    public class QboService : ConnectionService
    {
        public override ApiType ApiType => ApiType.QBO;

        public override string ConnectionRoute => "qbo";

        protected override string ImageName => "QBO.png";

        protected override string IconName => "Icon_QBO.png";

        protected override DateTime DateImplemented => new DateTime(2017, 12, 17);

        public override string ConnectionEndpointUrl => "api/connections/qbo";

        public override bool RequiresIndividualFileAdd => true;

		protected override bool IsActiveConnection(WorkbookConfig config, Microsoft.Office.Interop.Excel.Workbook workbook, string software)
		{
			return software.ToLower().Contains("quickbooks");
		}

        protected override bool IsDisplayed(ApplicationType applicationType)
        {
            return applicationType.ProductType != ProductType.ConnectedSmsf;
        }
    }
}
