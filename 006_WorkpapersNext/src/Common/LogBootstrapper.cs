/*
 * Builds the global Serilog logger from three app settings: an on/off flag, a target that is
 * either a .txt file path or a server URL, and a minimum level. Depending on these it writes to
 * console and file, sends enriched events to a Seq server, or adds no sinks at all.
 * AddThreadDetails is an extension that tags a logger with the current thread and synchronisation
 * context.
 */
using System;
using System.Net.Http;
using System.Threading;
using Workpapers.Next.Model;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sinks.SystemConsole.Themes;

namespace Workpapers.Next.Common
{
    /// <summary>
    /// Helper class for configuring the Serilog logger of the application.
    /// </summary>
    public static class LogBootstrapper
    {
        /// <summary>
        /// Configures and initializes the Serilog logger.
        /// </summary>
        /// <param name="firmId">The observed firm Id of the workpaper.</param>
        /// <param name="userId">The observed user Id of the users using the workpaper.</param>
        public static void Bootstrap(Guid? firmId = null, Guid? userId = null)
        {
            // Only the text "true", in any letter case, turns on logging. Any other value leaves
            // the logger with no sinks.
            var isLogging = AppState.Settings.AppSettings.Settings["isLogging"].Value.ToLower() == "true";
            var loggingServerSetting = AppState.Settings.AppSettings.Settings["loggingServer"].Value ?? string.Empty;

            // A null or unrecognised level falls back to Verbose, so nothing is filtered out.
            var minimumLoggingLevel = GetMinLogLevel(AppState.Settings.AppSettings.Settings["loggingLevel"].Value);
            var minimumLoggingLevelSwitch = new LoggingLevelSwitch(minimumLoggingLevel);

            var configuration = new LoggerConfiguration()
                .MinimumLevel.ControlledBy(minimumLoggingLevelSwitch);

            if (loggingServerSetting.Contains(".txt") && !loggingServerSetting.StartsWith("http") && isLogging)
            {
                // The file sink accepts Verbose, so the level switch alone decides what gets
                // through. Once the file reaches 5,000,000 bytes Serilog stops appending, because
                // no rolling option is set.
                configuration = configuration
                    .WriteTo.Console()
                    .WriteTo.File(
                    loggingServerSetting,
                    LogEventLevel.Verbose,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    fileSizeLimitBytes: 5000000L);
            }
            else if (isLogging)
            {
                var envName = AppState.Settings.AppSettings.Settings["EnvironmentName"].Value;
                // When firmId or userId is omitted, its property is still attached, with a null
                // value. The body limit is 256 × 1024 = 262,144 bytes per event.
                configuration = configuration
                    .Enrich.WithProperty("ApplicationName", "GalsaLia.SmartWorkpapers")
                    .Enrich.WithProperty("CentralFirm", firmId)
                    .Enrich.WithProperty("CentralUser", userId)
                    .Enrich.WithProperty("ApplicationVersion", typeof(AddinModule).Assembly.GetName().Version.ToString())
                    .Enrich.WithProperty("EnvironmentName", envName)
                    .WriteTo.Seq(
                    loggingServerSetting,
                    LogEventLevel.Verbose,
                    apiKey: "<SEQ_API_KEY>",
                    eventBodyLimitBytes: 256 * 1024,
                    controlLevelSwitch: null);
            }

            // If logging is off, the logger built here has no sinks and discards every event.
            Log.Logger = configuration.CreateLogger();

            Log.Debug("Logger initialised");
        }

        /// <summary>
        /// The match ignores letter case and accepts short forms. For example, "WARN" gives Warning
        /// and "Info" gives Information, while "verbose", "trace" or null give Verbose.
        /// </summary>
        private static LogEventLevel GetMinLogLevel(string value)
        {
            switch (value?.ToLower())
            {
                case "fatal":
                    return LogEventLevel.Fatal;
                case "error":
                case "err":
                    return LogEventLevel.Error;
                case "warning":
                case "warn":
                    return LogEventLevel.Warning;
                case "information":
                case "info":
                    return LogEventLevel.Information;
                case "debug":
                    return LogEventLevel.Debug;
                default:
                    return LogEventLevel.Verbose;
            }

        }

        /// <summary>
        /// Adds the current thread and synchronisation context details to the logger context.
        /// </summary>
        public static ILogger AddThreadDetails(this ILogger log)
        {
            // The thread id is zero-padded to four digits, so 7 becomes "0007".
            // AppState.SynchronisationContext must be non-null here because GetType is called on
            // it, and its hash code tells instances of the same type apart.
            return log
                .ForContext("ThreadId", Thread.CurrentThread.ManagedThreadId.ToString("D4"))
                .ForContext("SynchronisationContext", AppState.SynchronisationContext.GetType().Name + " " + AppState.SynchronisationContext.GetHashCode().ToString());
        }
    }
}
