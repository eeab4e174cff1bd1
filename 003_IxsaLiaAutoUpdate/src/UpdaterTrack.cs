/*
 * One manifest track: version string, installer URL and installer arguments.
 */
namespace IxsaLia.AutoUpdate
{
    public class UpdaterTrack
    {
        public string Version { get; set; }
        public string Url { get; set; }
        public string RunParams { get; set; }
    }
}
