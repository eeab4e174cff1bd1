// Stands in for the Keen.io analytics client (Keen.Core): the project settings and the client
// that adds events to a collection. No event leaves the machine: each one is appended as a JSON
// line ({"project","collection","event"}) to %LOCALAPPDATA%/KeenStandIn/events.jsonl, or the file
// named by KEEN_STANDIN_FILE.
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Keen.Core
{
    public interface IProjectSettings
    {
        string ProjectId { get; }

        string MasterKey { get; }

        string WriteKey { get; }
    }

    public class ProjectSettingsProvider : IProjectSettings
    {
        public ProjectSettingsProvider(string projectId, string masterKey = "", string writeKey = "", string readKey = "", string keenUrl = null)
        {
            ProjectId = projectId;
            MasterKey = masterKey;
            WriteKey = writeKey;
        }

        public string ProjectId { get; }

        public string MasterKey { get; }

        public string WriteKey { get; }
    }

    public class KeenClient
    {
        private static readonly object FileLock = new object();
        private readonly IProjectSettings _settings;

        public KeenClient(IProjectSettings prjSettings)
        {
            _settings = prjSettings ?? throw new ArgumentNullException(nameof(prjSettings));
        }

        public static string EventsFile =>
            Environment.GetEnvironmentVariable("KEEN_STANDIN_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "KeenStandIn", "events.jsonl");

        public Task AddEventAsync(string collection, object eventInfo)
        {
            if (string.IsNullOrWhiteSpace(collection))
            {
                throw new ArgumentException("An event collection name is required.", nameof(collection));
            }

            var line = JsonConvert.SerializeObject(new { project = _settings.ProjectId, collection, @event = eventInfo, timestamp = DateTime.UtcNow });
            lock (FileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(EventsFile));
                File.AppendAllText(EventsFile, line + Environment.NewLine);
            }

            return Task.FromResult(0);
        }
    }
}
