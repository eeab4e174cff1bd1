using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;

namespace Workpapers.Tests.Pelvetro
{
    /// <summary>
    /// The test ledger: TestData/ledger.sql run into a SQLite file, which the OLE DB stand-in opens
    /// as the ledger file; and the runner's Main, called with a command line.
    /// </summary>
    internal static class PelvetroLedger
    {
        private static readonly Lazy<string> File = new Lazy<string>(Build);

        internal static string Path => File.Value;

        private static string Build()
        {
            var testData = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pelvetro", "TestData");
            var path = System.IO.Path.Combine(testData, "ledger.xpa");
            System.IO.File.Delete(path);
            var script = System.IO.File.ReadAllText(System.IO.Path.Combine(testData, "ledger.sql"));
            using (var connection = new SQLiteConnection($"Data Source={path}"))
            {
                connection.Open();
                using (var command = new SQLiteCommand(script, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
            return path;
        }

        private static readonly object ConsoleLock = new object();

        /// <summary>
        /// Runs the runner's Main in this process and returns its exit code and what it wrote to
        /// stderr.
        /// </summary>
        internal static (int ExitCode, string Error) Run(params string[] args)
        {
            var main = Assembly.Load("Workpapers.Next.PelvetroRunner").EntryPoint;
            lock (ConsoleLock)
            {
                var original = Console.Error;
                var error = new StringWriter();
                Console.SetError(error);
                try
                {
                    return ((int)main.Invoke(null, new object[] { args }), error.ToString());
                }
                finally
                {
                    Console.SetError(original);
                }
            }
        }
    }
}
