/*
 * Base for usage events. It stores the event name and a ValidEvent flag that starts as true, and
 * exposes shared context about the build, add-in version, firm, user, workbook and environment.
 */
using System.Reflection;

using Workpapers.Next.Common;

namespace Workpapers.Next.Utilities.Reporting
{
    public class ReportEventBase : IReportEvent
    {
        public ReportEventBase(string eventName)
        {
            EventName = eventName;
            ValidEvent = true;
        }
        
        public string EventName { get; set; }
        public bool ValidEvent { get; set; }
        /// <summary>
        /// These context properties are computed each time they are read, not when the event is
        /// built; StarterVersion and WorkpaperId are null when their sources are null.
        /// </summary>
        public string BuildTypeDescription => AppState.BuildType;
        public string AddinVersion => Common.Utils.GetAllFileVersionInfo(Assembly.GetExecutingAssembly().Location);
        public string StarterVersion => AppState.StarterVersion?.ToString();
        public System.Nullable<System.Guid> FirmId => AppState.LicensingService.FirmId;
        public System.Nullable<System.Guid> UserId => AppState.LicensingService.UserId;
        public System.Nullable<System.Guid> WorkpaperId => AppState.WorkbookConfig?.Id;
        public string OperatingSystem => System.Environment.OSVersion.ToString();
        public string EnvironmentName => AppState.EnvironmentName;
        public string EnvironmentType => AppState.EnvironmentType;
    }
}
