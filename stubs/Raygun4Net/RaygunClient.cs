// Stands in for the Raygun crash-reporting client (Mindscape.Raygun4Net): nothing is sent over the
// network; each report (time, API key, exception type, message and stack, inner exceptions) is
// appended to %LOCALAPPDATA%/RaygunStandIn/crashes.log, or the file named by RAYGUN_STANDIN_FILE.
using System;
using System.IO;
using System.Text;

namespace Mindscape.Raygun4Net
{
    public class RaygunClient
    {
        private static readonly object FileLock = new object();
        private readonly string _apiKey;

        public RaygunClient(string apiKey)
        {
            _apiKey = apiKey;
        }

        public static string ReportsFile =>
            Environment.GetEnvironmentVariable("RAYGUN_STANDIN_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RaygunStandIn", "crashes.log");

        public void Send(Exception exception)
        {
            if (exception == null)
            {
                return;
            }

            var report = new StringBuilder();
            report.AppendLine("--- " + DateTime.UtcNow.ToString("o") + " apiKey=" + _apiKey);
            report.AppendLine(exception.ToString());
            lock (FileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ReportsFile));
                File.AppendAllText(ReportsFile, report.ToString());
            }
        }
    }
}
