/*
 * Runs the auto-update client against a small HTTP server on loopback and checks when it
 * downloads, reuses or skips an installer, and how it launches one. Serve answers /version.json
 * with the JSON that Client last built, and every other path with the bytes of the Newtonsoft.Json
 * assembly, counting those replies in _downloads. Downloads land in a per-test temporary folder
 * that Dispose removes after closing the listener. Calls that may show a message box go through
 * AnsweringMessageBoxes, which closes such boxes from a background thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IxsaLia.AutoUpdate;
using Newtonsoft.Json;
using Xunit;

namespace Workpapers.Tests.AutoUpdate
{
    public class UpdaterClientTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _baseUrl;
        private readonly string _tempFolder = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Any existing file will do as the installer; its bytes only need to match byte for byte
        /// after a download.
        /// </summary>
        private readonly byte[] _installer = File.ReadAllBytes(typeof(JsonConvert).Assembly.Location);
        private string _versionJson;
        private int _downloads;

        public UpdaterClientTests()
        {
            // Binding to port 0 makes the system choose a free port; the socket is stopped so the
            // HttpListener can take that port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            _baseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(_baseUrl);
            _listener.Start();
            Task.Run(Serve);
            Directory.CreateDirectory(_tempFolder);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener in Dispose makes this wait throw, which is how the loop
                    // ends.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var body = context.Request.Url.AbsolutePath == "/version.json" ? Encoding.UTF8.GetBytes(_versionJson) : _installer;
                // A reference comparison: true only when the installer array itself was chosen, so
                // only installer replies are counted.
                if (body == _installer)
                {
                    // Serve runs on a pool thread while the test reads the count, hence the
                    // interlocked increment.
                    Interlocked.Increment(ref _downloads);
                }
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private UpdaterClient Client(string trackVersion, string additionalParams = "", int waitSeconds = 1, string track = "stable")
        {
            // Serve reads this field on each request, so the JSON from the most recently built
            // client is what version.json returns.
            _versionJson = JsonConvert.SerializeObject(new
            {
                beta = new UpdaterTrack { Version = "99.0.0.0", Url = _baseUrl + "files/Beta.exe" },
                stable = new UpdaterTrack { Version = trackVersion, Url = _baseUrl + "files/Setup.exe", RunParams = "/S" }
            });
            return new UpdaterClient(typeof(UpdaterClient).Assembly, _baseUrl + "version.json", track, additionalParams, _tempFolder, "A new version has been downloaded.", waitSeconds);
        }

        // The client tells the user about a download in a message box; this answers it.
        private static Task<T> AnsweringMessageBoxes<T>(Func<Task<T>> action)
        {
            var done = false;
            var closer = new Thread(() =>
            {
                while (!Volatile.Read(ref done))
                {
                    try
                    {
                        foreach (Form form in Application.OpenForms)
                        {
                            // Message box forms are recognised by being nested in MessageBox;
                            // BeginInvoke needs a created handle, and it runs Close on the form's
                            // own thread.
                            if (form.GetType().DeclaringType == typeof(MessageBox) && form.IsHandleCreated)
                            {
                                form.BeginInvoke(new Action(form.Close));
                            }
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // The list changed or the box was closing; look again.
                    }
                    Thread.Sleep(100);
                }
            }) { IsBackground = true };
            closer.Start();
            // The poller stops once the action's task finishes; t.Result rethrows a fault, wrapped
            // in an AggregateException, to the awaiting test.
            return action().ContinueWith(t => { Volatile.Write(ref done, true); return t.Result; });
        }

        [Theory]
        [InlineData("1.0.0.1", true)]
        [InlineData("1.0.0.0", false)]
        [InlineData("0.9", false)]
        public async Task CheckForUpdate_DownloadsANewerVersionOnly(string trackVersion, bool downloaded)
        {
            var result = await AnsweringMessageBoxes(() => Client(trackVersion).CheckForUpdateAsync());

            Assert.Equal(downloaded, result != null);
            Assert.Equal(downloaded ? 1 : 0, _downloads);
            if (downloaded)
            {
                Assert.Equal(Path.Combine(_tempFolder, "Setup.exe"), result.FilePath);
                Assert.Equal("/S", result.UpdaterTrack.RunParams);
                Assert.Equal(_installer, File.ReadAllBytes(result.FilePath));
            }
        }

        /// <summary>
        /// An earlier Setup.exe already sits in the folder. When the track matches its version it
        /// is returned with no fetch; when the track is newer than that installer nothing is found
        /// and nothing is fetched; when the earlier file is another assembly, one fetch replaces
        /// it.
        /// </summary>
        [Theory]
        [InlineData("installer", "installer", true, 0)]
        [InlineData("1.0.0.1", "installer", false, 0)]
        [InlineData("1.0.0.1", "older", true, 1)]
        public async Task CheckForUpdate_WeighsAnEarlierDownload(string trackVersion, string existing, bool found, int downloads)
        {
            var installerVersion = FileVersionInfo.GetVersionInfo(typeof(JsonConvert).Assembly.Location).FileVersion;
            var filePath = Path.Combine(_tempFolder, "Setup.exe");
            File.Copy(existing == "installer" ? typeof(JsonConvert).Assembly.Location : typeof(UpdaterClient).Assembly.Location, filePath);

            // "installer" stands for the installer file's own file version.
            var result = await AnsweringMessageBoxes(() => Client(trackVersion == "installer" ? installerVersion : trackVersion).CheckForUpdateAsync());

            Assert.Equal(found, result != null);
            Assert.Equal(downloads, _downloads);
            // When nothing is found, the earlier file must be unchanged, which in that case is the
            // installer copy.
            Assert.Equal(found ? _installer : File.ReadAllBytes(typeof(JsonConvert).Assembly.Location), File.ReadAllBytes(filePath));
        }

        [Fact]
        public async Task CheckForUpdate_GivesNothingForAnUnknownTrack()
        {
            // The track is looked up by name in version.json; with no "nightly" entry the client
            // gives null and makes no download.
            Assert.Null(await Client("1.0.0.1", track: "nightly").CheckForUpdateAsync());
            Assert.Equal(0, _downloads);
        }

        [Fact]
        public void InstallUpdate_RunsTheInstallerWithItsParameters()
        {
            var installer = Path.Combine(_tempFolder, "install.sh");
            var argsFile = Path.Combine(_tempFolder, "args.txt");
            // A shell script stands in for the installer and writes the arguments it was started
            // with to args.txt.
            File.WriteAllText(installer, "#!/bin/sh\necho \"$@\" > '" + argsFile + "'\n");
            Process.Start("chmod", "+x " + installer).WaitForExit();

            var installed = Client("1.0.0.1", "/activation=abc", 10).InstallUpdate(installer, new UpdaterTrack { RunParams = "/S" });

            Assert.True(installed);
            // The track's run parameters come first, then the additional parameters, separated by
            // one space.
            Assert.Equal("/S /activation=abc", File.ReadAllText(argsFile).Trim());
            // A missing installer file makes InstallUpdate return false.
            Assert.False(Client("1.0.0.1").InstallUpdate(Path.Combine(_tempFolder, "missing.exe"), new UpdaterTrack()));
        }

        public void Dispose()
        {
            // Closing first ends the Serve loop before the folder it may be writing into is
            // deleted.
            _listener.Close();
            Directory.Delete(_tempFolder, true);
        }
    }
}
