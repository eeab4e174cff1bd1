/*
 * Checks a remote JSON manifest against an assembly's file version, downloads a newer installer to
 * a local folder, and launches it. PerformUpdateAsync runs CheckForUpdateAsync and then
 * InstallUpdate. CheckForUpdateAsync returns null when there is nothing to install or when any
 * step fails; otherwise its result carries the local installer path and the matching track. One
 * HttpClient serves both downloads and is released by Dispose. InstallUpdate can also be called
 * directly with a path and a track.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace IxsaLia.AutoUpdate
{
    public class UpdaterClient : IDisposable
    {
        /// <summary>
        /// The file version read from this assembly's Location is the installed version that gets
        /// compared with the manifest.
        /// </summary>
        private readonly Assembly _assemblyForVersionCheck;
        private readonly string _versionJsonPath;
        /// <summary>
        /// Name of the top-level manifest property whose object is read as the UpdaterTrack.
        /// </summary>
        private readonly string _versionTrack;
        private readonly string _additionalParams;
        /// <summary>
        /// Download folder, trimmed before use; a blank or whitespace value means the system temp
        /// folder.
        /// </summary>
        private readonly string _tempInstallPath;
        /// <summary>
        /// Shown in a message box once the installer is ready; a nonempty value is also one of the
        /// conditions for waiting on the installer.
        /// </summary>
        private readonly string _newVersionMessage;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// A value of zero or less turns off the wait after launch.
        /// </summary>
        private readonly int _timeToWaitForInstallInSeconds;
        /// <summary>
        /// Set by each InstallUpdate call and not touched by Dispose.
        /// </summary>
        private Process _installProcess;

        public UpdaterClient(Assembly assemblyForVersionCheck, string versionJsonPath, string versionTrack, string additionalParams = "", string tempInstallPath = "", string newVersionMessage = "", int timeToWaitForInstallInSeconds = 1)
        {
            _assemblyForVersionCheck = assemblyForVersionCheck;
            _versionJsonPath = versionJsonPath;
            _versionTrack = versionTrack;
            _additionalParams = additionalParams;
            _tempInstallPath = tempInstallPath;
            _newVersionMessage = newVersionMessage;
            _timeToWaitForInstallInSeconds = timeToWaitForInstallInSeconds;
            // This instance owns the client and disposes it in Dispose; both the manifest and the
            // installer are fetched through it.
            _httpClient = new HttpClient();
        }

        public async Task<bool> PerformUpdateAsync()
        {
            var updaterResult = await CheckForUpdateAsync();

            // A null result, meaning no newer version or a caught failure, skips the install and
            // yields false.
            return updaterResult != null && InstallUpdate(updaterResult.FilePath, updaterResult.UpdaterTrack);
        }

        public async Task<UpdaterResult> CheckForUpdateAsync()
        {
            var logger = Log.ForContext("MachineName", Environment.MachineName)
                .ForContext("Version", FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion)
                .ForContext("AutoUpdaterClient", new { Url = "Rest API", Version = "0.1", Domain = "http://repository.example/updater" }, true)
                .ForContext("EnvironmentInfo", new { Processor = Environment.ProcessorCount, Os = Environment.OSVersion.VersionString }, true);

            // Every exception below is logged and turned into a null result, including a missing
            // track key, an unparsable version string or a failed download.
            try
            {
                var tempInstallPath = _tempInstallPath.Trim();
                logger.ForContext("VersionJsonPath", _versionJsonPath).Verbose("Retrieving version JSON");
                var json = await _httpClient.GetStringAsync(_versionJsonPath);
                var track = JsonConvert.DeserializeObject<UpdaterTrack>(JToken.Parse(json)[_versionTrack].ToString());
                logger = logger.ForContext("Track", track, true);
                logger.Verbose("Got track info");

                var version = new Version(track.Version);
                var assemblyVersion = new Version(FileVersionInfo.GetVersionInfo(_assemblyForVersionCheck.Location).FileVersion);

                if (assemblyVersion.CompareTo(version) >= 0)
                {
                    logger.Verbose("No new version found");
                    return null;
                }

                var uri = new Uri(track.Url);
                var usingExisting = false;
                // The saved file is named after the last segment of the URL path, so a path ending
                // in /dl/setup.exe is stored as setup.exe.
                var fileExe = Path.GetFileName(uri.LocalPath);
                logger.Verbose("Found file to download {FileExe}", fileExe);
                var fileAndPath = string.IsNullOrWhiteSpace(tempInstallPath)
                    ? Path.Combine(Path.GetTempPath(), fileExe)
                    : Path.Combine(tempInstallPath, fileExe);

                if (File.Exists(fileAndPath))
                {
                    var fileVersion = new Version(FileVersionInfo.GetVersionInfo(fileAndPath).FileVersion ?? "0.0.0.0");
                    // A local file newer than the manifest version stops the update and leaves
                    // that file in place.
                    if (fileVersion > version)
                    {
                        logger.Verbose("Experimental version found downloaded already, aborting {FileAndPath}", fileAndPath);
                        return null;
                    }

                    if (fileVersion.Equals(version))
                    {
                        logger.Verbose("File has already been downloaded {FileAndPath}", fileAndPath);
                        usingExisting = true;
                    }
                    else if (fileVersion < version)
                    {
                        logger.Verbose("Older version downloaded detected, deleting file {FileAndPath}", fileAndPath);
                        File.Delete(fileAndPath);
                    }
                }

                logger.Verbose("New version found, downloading to {TempPath}", fileAndPath);

                // A file that matches the manifest version is reused instead of downloaded again;
                // otherwise File.Create writes the installer from the HTTP stream.
                if (!usingExisting)
                    using (var fileStream = File.Create(fileAndPath))
                    using (var httpStream = await _httpClient.GetStreamAsync(track.Url))
                    {
                        await httpStream.CopyToAsync(fileStream);
                        await fileStream.FlushAsync();
                    }

                // The call is modal, so the method does not return until the user dismisses the
                // box, even when the message is empty.
                MessageBox.Show(_newVersionMessage);

                return new UpdaterResult(fileAndPath, track);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An error occurred whilst performing auto update");
                return null;
            }
        }

        public bool InstallUpdate(string fileAndPath, UpdaterTrack track)
        {
            var logger = Log.ForContext("MachineName", Environment.MachineName)
                .ForContext("Version", FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion)
                .ForContext("AutoUpdaterClient", new { Url = "Rest API", Version = "0.1", Domain = "http://repository.example/updater" }, true)
                .ForContext("EnvironmentInfo", new { Processor = Environment.ProcessorCount, Os = Environment.OSVersion.VersionString }, true);

            // Track parameters come first, and null or empty pieces are dropped: "/S" plus ""
            // gives "/S", and "/S" plus "/norestart" gives "/S /norestart".
            var runParams = new List<string> { track.RunParams, _additionalParams };
            var fullRunParam = string.Join(" ", runParams.Where(s => !string.IsNullOrEmpty(s)).ToArray());

            try
            {
                // With no parameters, the one-argument Process.Start overload is used.
                if (string.IsNullOrEmpty(fullRunParam))
                {
                    logger.Information("Launching installer for new version");
                    _installProcess = Process.Start(fileAndPath);
                }
                else
                {
                    logger.Information("Launching installer for new version with run parameters {@RunParameters}", fullRunParam);
                    _installProcess = Process.Start(fileAndPath, fullRunParam);
                }

                // Waiting needs a started process, a nonempty message and a positive timeout; true
                // is returned whether or not the installer has exited.
                if (_installProcess != null && _newVersionMessage != "" && _timeToWaitForInstallInSeconds > 0)
                {
                    // The product is computed as a long and clamped, so 3 seconds gives 3000 ms
                    // and anything above int.MaxValue ms is capped.
                    _installProcess.WaitForExit((int)Math.Min(int.MaxValue, _timeToWaitForInstallInSeconds * 1000L));
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An error occurred whilst installing update");
                return false;
            }
        }

        /// <summary>
        /// Releases only the HttpClient; the installer process keeps running.
        /// </summary>
        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
