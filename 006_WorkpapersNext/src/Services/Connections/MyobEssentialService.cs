/*
 * Defines a server-backed accounting connection that is detected by a case-sensitive "Essentials"
 * substring in the workbook's software name. This is the counterpart to MyobAccountRightService,
 * which rejects those names. The connection is hidden for the ConnectedSmsf product type.
 */
using System;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;

namespace Workpapers.Next.Services.Connections
{
    public class MyobEssentialService : ConnectionService
    {
        public override ApiType ApiType => ApiType.MYOBEssentials;

        public override string ConnectionRoute => "myob-es";

        protected override string ImageName => "MYOBEssentials.jpg";

        protected override string IconName => "Icon_MYOBEssentials.png";

        protected override DateTime DateImplemented => new DateTime(2017, 12, 15);

        public override string ConnectionEndpointUrl => "api/connections/myob/es";

		protected override bool IsActiveConnection(WorkbookConfig config, Microsoft.Office.Interop.Excel.Workbook workbook, string software)
		{
			return software.Contains("Essentials");
		}

        protected override bool IsDisplayed(ApplicationType applicationType)
        {
            return applicationType.ProductType != ProductType.ConnectedSmsf;
        }
    }
}
