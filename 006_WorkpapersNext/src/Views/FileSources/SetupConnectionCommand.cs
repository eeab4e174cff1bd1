/*
 * Opens a connections page in the browser, building the address from the siteBaseUrl app setting.
 * Which page opens depends on the current connection service, and any failure is logged and shown
 * in ErrorMessage.
 */
using System;
using System.Diagnostics;
using Workpapers.Next.Common;
using Workpapers.Next.Views.Base;
using Serilog;

namespace Workpapers.Next.Views.FileSources
{
    public class SetupConnectionCommand : CommandBase
    {
        private readonly FileSourcesViewModel _viewModel;

        public SetupConnectionCommand(FileSourcesViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            try
            {
                var connectionService = _viewModel.ConnectionService;
                // Services that need files added one at a time open their own manage page, keyed
                // by ConnectionRoute; all others open the general connections page.
                if (connectionService.RequiresIndividualFileAdd)
                {
                    Utils.OpenInBrowser(
                        $@"{AppState.Settings.AppSettings.Settings["siteBaseUrl"].Value}/user/connections/manage/{connectionService.ConnectionRoute}");
                }
                else
                {
                    Utils.OpenInBrowser(
                        $@"{AppState.Settings.AppSettings.Settings["siteBaseUrl"].Value}/user/connections");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ExtensionUtils.GetBestMessage(ex));
                _viewModel.ErrorMessage = ExtensionUtils.GetBestMessage(ex);
            }
        }
    }
}
