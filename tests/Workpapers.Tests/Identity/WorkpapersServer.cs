/*
 * Runs the WorkpapersServer project from the stubs folder as a child dotnet process for the life
 * of a test class. It finds the solution root, uses the newest existing build or builds one, picks
 * a free loopback port, and blocks until the OpenID discovery document answers. Tests read BaseUrl
 * and BrowserFolder, and they edit users.json in the private DataFolder through UsersJson. Dispose
 * kills the process and deletes that folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Workpapers.Tests.Identity
{
    /// <summary>
    /// Starts the stand-in server (stubs/WorkpapersServer) on a free loopback port with a data
    /// folder of its own, building it first when no build is found.
    /// </summary>
    public sealed class WorkpapersServer : IDisposable
    {
        private readonly Process _process;

        public WorkpapersServer()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one directory at a time from the test's output folder until it reaches the
            // one holding Workpapers.sln.
            while (!File.Exists(Path.Combine(root, "Workpapers.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }

            var project = Path.Combine(root, "stubs", "WorkpapersServer");
            // Of the Debug and Release builds that exist, the most recently written one is used.
            var dll = new[] { "Debug", "Release" }.Select(c => Path.Combine(project, "bin", c, "net10.0", "WorkpapersServer.dll"))
                .Where(File.Exists).OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault();
            if (dll == null)
            {
                // Built synchronously; dotnet build defaults to the Debug configuration, hence the
                // path set below.
                Run("build \"" + project + "\"").WaitForExit();
                dll = Path.Combine(project, "bin", "Debug", "net10.0", "WorkpapersServer.dll");
            }

            // Port 0 lets the operating system choose a free port; the listener is stopped at once
            // so that the server can bind the port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();

            BaseUrl = $"http://127.0.0.1:{port}";
            DataFolder = Path.Combine(Path.GetTempPath(), "workpapers-server-" + Guid.NewGuid().ToString("N"));
            BrowserFolder = Path.Combine(root, "stubs", "browser");
            _process = Run($"\"{dll}\" --urls {BaseUrl} --data \"{DataFolder}\"");

            using (var client = new HttpClient())
            {
                // Retries about every 200 ms. Once i reaches 100 or the process has exited, the
                // exception filter no longer matches and the failure propagates out of the
                // constructor.
                for (var i = 0; ; i++)
                {
                    try
                    {
                        client.GetStringAsync(BaseUrl + "/.well-known/openid-configuration").Wait();
                        break;
                    }
                    catch (AggregateException) when (i < 100 && !_process.HasExited)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
        }

        public string BaseUrl { get; }

        public string DataFolder { get; }

        public string BrowserFolder { get; }

        public string UsersJson
        {
            // Each get and set goes straight to users.json on disk; nothing is cached here.
            get => File.ReadAllText(Path.Combine(DataFolder, "users.json"));
            set => File.WriteAllText(Path.Combine(DataFolder, "users.json"), value);
        }

        private static Process Run(string arguments)
        {
            var info = new ProcessStartInfo("dotnet", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            var process = new Process { StartInfo = info };
            // The empty handlers, together with BeginOutputReadLine and BeginErrorReadLine, drain
            // the redirected streams so the child cannot block on a full pipe.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit(5000);
            }

            _process.Dispose();
            // An IOException while deleting the data folder is swallowed, so disposal still
            // completes.
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
