/*
 * Defines a server-backed accounting connection that needs a user password in addition to the file
 * selection. Detection excludes software names containing "Essentials", so a workbook cannot match
 * both this service and MyobEssentialService. The connection is hidden for the ConnectedSmsf
 * product type.
 */
using System;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;

namespace Workpapers.Next.Services.Connections
{
    public class MyobAccountRightService : ConnectionService
    {
        public override ApiType ApiType => ApiType.MYOBAccountRight;

        public override string ConnectionRoute => "myob-ar";

        protected override string ImageName => "MYOBAccountRight.jpg";

        protected override string IconName => "Icon_MYOBAccountRightLive.png";

        protected override DateTime DateImplemented => new DateTime(2017, 12, 14);

        public override string ConnectionEndpointUrl => "api/connections/myob/ar";

        public override bool RequiresUserPassword => true;

		protected override bool IsActiveConnection(WorkbookConfig config, Microsoft.Office.Interop.Excel.Workbook workbook, string software)
		{
			// Both tests are case-sensitive, and the "Essentials" exclusion leaves those workbooks
			// to MyobEssentialService.
			return software.Contains("MYOB") && !software.Contains("Essentials");
		}

        protected override bool IsDisplayed(ApplicationType applicationType)
        {
            return applicationType.ProductType != ProductType.ConnectedSmsf;
        }
    }
}
