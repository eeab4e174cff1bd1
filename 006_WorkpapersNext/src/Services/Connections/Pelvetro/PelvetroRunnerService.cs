/*
 * Runs an external helper executable to fetch data and deserialises the JSON that the helper
 * writes to a temp file. GetFromPelvetro appends the temp-file switch to the caller's arguments,
 * starts a hidden process, collects stderr, waits up to a timeout and checks the exit code before
 * reading the file. On any failure it kills the process if it is still running, deletes the temp
 * file, logs the error and rethrows. On success, GetResultFromFile deletes the file once it has
 * been read.
 */
using System;
using System.IO;
using System.Diagnostics;
using Serilog;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Workpapers.Next.Utilities;
using System.Linq;

namespace Workpapers.Next.Services.Connections.Pelvetro
{
    public static class PelvetroRunnerService
    {
        /// <summary>
        /// The helper executable sits in a PelvetroRunner subfolder of the add-in's base directory.
        /// </summary>
        private static readonly string PelvetroRunner = string.Concat(AppDomain.CurrentDomain.BaseDirectory, string.Join("\\", ShortProjectName, ProjectName + ".exe"));
        /// <summary>
        /// Helper calls wait up to 30 seconds, or up to 5 minutes when the caller expects the user
        /// to interact with the helper.
        /// </summary>
        private const int ShortWaitTime = 30 * 1000;
        private const int LongWaitTime = 5 * 60 * 1000;
        /// <summary>
        /// These are compile-time constants, so the earlier static path field can use them, giving
        /// BaseDirectory + "PelvetroRunner\Workpapers.Next.PelvetroRunner.exe".
        /// </summary>
        private const string ShortProjectName = "PelvetroRunner";
		private const string ProjectName = "Workpapers.Next.PelvetroRunner";
        
		public static T GetFromPelvetro<T>(string commandName, string[] arguments = null, bool userInteraction = false)
        {
			using (var errorWaitHandle = new AutoResetEvent(false))
			{
				using (var process = new Process())
				{
					var tempFilePath = FileUtils.GetTempFilePathWithExtension("tmp");

					try
					{
						var baseArguments = new[] { $"{PelvetroArguments.TempFilePath} \"{tempFilePath}\"" };
						// The temp-file switch is placed after any caller arguments, for example
						// "years -t \"C:\\...\\x.tmp\"" when no arguments are passed.
						arguments = arguments == null ? baseArguments : arguments.Concat(baseArguments).ToArray();

						var commandNameWithArguments = commandName + " " + string.Join(" ", arguments);

						ConfigurePelvetroRunnerProcess(process, commandNameWithArguments);

						var errorBuilder = new StringBuilder();

						var waitTime = userInteraction ? LongWaitTime : ShortWaitTime;

						try
						{
							// A null Data value marks the end of stderr, and it signals the handle
							// awaited in the finally block below.
							process.ErrorDataReceived += (sender, e) =>
							{
								if (e.Data == null)
									errorWaitHandle.Set();
								else
									errorBuilder.AppendLine(e.Data);
							};

							process.Start();
							process.BeginErrorReadLine();

							// WaitForExit returns false when the wait time runs out, and that case
							// is turned into a TimeoutException.
							if (!process.WaitForExit(waitTime))
								throw new TimeoutException("Failed to retrieve data from Pelvetro file. A timeout occurred.");

							if (process.ExitCode != 0)
							{
								var errorMessage = errorBuilder.ToString();
								// Any captured stderr text becomes the inner exception, so the
								// helper's own message is kept in the log.
								var inner = !string.IsNullOrEmpty(errorMessage) ? new Exception(errorMessage) : null;
								throw new Exception("Failed to retrieve data from Pelvetro file.", inner);
							}

							return GetResultFromFile<T>(tempFilePath);
						}
						finally
						{
							// Waits for the end-of-stderr signal, bounded by the same wait time,
							// before the process and handle are disposed.
							errorWaitHandle.WaitOne(waitTime);
						}
					}
					catch (Exception ex)
					{
						if (!process.HasExited)
							process.Kill();

						var tempFile = new FileInfo(tempFilePath);
						if (tempFile.Exists)
							tempFile.Delete();

						Log.Error(ex, "Failed to retrieve data from Pelvetro file.");
						throw;
					}
				}
			}
        }

        private static void ConfigurePelvetroRunnerProcess(Process process, string command)
        {
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.FileName = PelvetroRunner;
            process.StartInfo.Arguments = command;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.RedirectStandardOutput = true;
        }

        private static T GetResultFromFile<T>(string tempFilePath)
        {
            // Read result from temp file and deserialise
            T data;
            // The reader is closed before the delete below, so the file is not held open while it
            // is removed.
            using (var reader = new StreamReader(tempFilePath))
            {
                data = JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }

            // Cleanup temp file
            var resultsFile = new FileInfo(tempFilePath);
            if (resultsFile.Exists)
                resultsFile.Delete();

            return data;
        }
    }
}
