/*
 * Registers a connection type that is never offered in the UI, because IsDisplayed always returns
 * false. It can still be detected on a workbook whose software name contains the given text.
 * Reading ConnectionRoute throws, so callers must not route to a site page for it.
 */
using System;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.Model;

namespace Workpapers.Next.Services.Connections
{
    public class MyWorkpapersService : ConnectionService
    {
        public override ApiType ApiType => ApiType.MyWorkpapers;

        public override string ConnectionRoute => throw new NotImplementedException("My Workpapers connection is not implemented.");

        protected override string ImageName => "MyWorkpapers.png";

        protected override string IconName => "Icon_MyWorkpapers.png";

        protected override DateTime DateImplemented => new DateTime(2017, 12, 20);

        public override string ConnectionEndpointUrl => "api/connections/myworkpapers";

		protected override bool IsActiveConnection(WorkbookConfig config, Microsoft.Office.Interop.Excel.Workbook workbook, string software)
		{
			return software.Contains("MyWorkpapers");
		}

        protected override bool IsDisplayed(ApplicationType applicationType)
        {
            return false;
        }
    }
}
