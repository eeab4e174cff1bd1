/*
 * Immutable pair of the downloaded installer's path and its manifest track, passed from the check
 * to the install.
 */
namespace IxsaLia.AutoUpdate
{
    public class UpdaterResult
    {
        public string FilePath { get; }
        public UpdaterTrack UpdaterTrack { get;  }

        public UpdaterResult(string filePath, UpdaterTrack updaterTrack)
        {
            FilePath = filePath;
            UpdaterTrack = updaterTrack;
        }
    }
}
