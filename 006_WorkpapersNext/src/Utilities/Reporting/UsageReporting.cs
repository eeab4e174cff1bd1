/*
 * Sends usage events to Keen when AppState.EnableKeen is set. Events marked invalid are dropped,
 * and any error while sending is logged as a warning instead of being thrown to the caller.
 */
using System.Threading.Tasks;
using Keen.Core;

using Serilog;

using Workpapers.Next.Common;

namespace Workpapers.Next.Utilities.Reporting
{
    public static class UsageReporting
    {
        private static KeenClient _keenClient;

        /// <summary>
        /// Built on first use and cached; ReportAsync checks EnableKeen first, so the client is
        /// only built while reporting is enabled.
        /// </summary>
        private static KeenClient KeenClient => _keenClient ?? (_keenClient = BuildKeenClient());

        public static async Task ReportAsync(IReportEvent reportEvent)
        {
            try
            {
                if (!AppState.EnableKeen)
                {
                    return;
                }

                if (reportEvent.ValidEvent)
                {
                    // The event object itself is the payload, added under its EventName as the
                    // collection.
                    await KeenClient.AddEventAsync(reportEvent.EventName, reportEvent);
                }
            }
            catch (System.Exception ex)
            {
                Log.Warning(ex, "Error sending event to keen");
            }
        }

        private static KeenClient BuildKeenClient()
        {
            if (!AppState.EnableKeen)
            {
                return null;
            }
            IProjectSettings settings = new ProjectSettingsProvider("YOUR_KEEN_PROJECT_ID",
                                                                    null,
                                                                    "YOUR_KEEN_WRITE_KEY");

            return new KeenClient(settings);
        }
    }
}
