/*
 * Command-line entry point that picks a verb from the arguments, runs the matching Pelvetro query
 * and saves its result as JSON to the file named by -t. LoadVerbs finds the verb classes by
 * reflection, and the parser builds the matching parameter object. Run maps that object to a
 * service call, and RunMethod executes the call and passes the result to SaveResultToFile.
 * Failures travel as exceptions, which Main turns into exit codes: 0 on success, 1 for parse
 * errors or unhandled verbs, and -1 otherwise.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CommandLine;
using Newtonsoft.Json;
using Workpapers.Next.PelvetroRunner.Parameters;
using Workpapers.Next.PelvetroServices;
using Workpapers.Next.PelvetroServices.DTOs;
using Workpapers.Next.PelvetroServices.Model;
using Workpapers.Next.DTOs;

namespace Workpapers.Next.PelvetroRunner
{
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            // Any type in this assembly with a Verb attribute becomes a verb. A new parameter
            // class is picked up here automatically, but it still needs a branch in Run.
            Type[] types = LoadVerbs();

            try
            {
                Parser.Default.ParseArguments(args, types)
                    .WithParsed(Run)
                    .WithNotParsed(HandleErrors);

                // This line is reached only when neither callback threw, because HandleErrors and
                // failed runs both leave through exceptions.
                return 0;
            }
            catch (Exception ex)
            {
                // Exit code 1 also covers a NotImplementedException thrown from inside a service
                // call, not only an unmatched verb type.
                if (ex is ArgumentParseException || ex is NotImplementedException)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            finally
            {
                Console.Error.Flush();
            }
        }

        private static Type[] LoadVerbs()
        {
            return Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => t.GetCustomAttribute<VerbAttribute>() != null)
                .ToArray();
        }

        /// <summary>
        /// Run dispatches on the concrete parameter type. Each branch builds its own
        /// PelvetroService from the ledger path, except ledger-file, which calls PelvetroVb6
        /// directly.
        /// </summary>
        private static void Run(object obj)
        {
            // Run the specific method
            if (obj is GetLedgerFilePathParameters getLedgerFilePathParameters)
            {
                RunMethod(getLedgerFilePathParameters.TempFilePath, () => PelvetroVb6.GetLedgerFilePath(getLedgerFilePathParameters.UseXpa));
            }
            else if (obj is GetAccountingFileParameters getAccountingFileParameters)
            {
                RunMethod(getAccountingFileParameters.TempFilePath, () => new PelvetroService(getAccountingFileParameters.LedgerFilePath).GetAccountingFile());
            }
            else if (obj is GetYearsParameters getYearsParameters)
            {
                RunMethod(getYearsParameters.TempFilePath, () => new PelvetroService(getYearsParameters.LedgerFilePath).GetYears());
            }
            else if (obj is GetClientDetailParameters getClientDetailParameters)
            {
                RunMethod(getClientDetailParameters.TempFilePath, () => new PelvetroService(getClientDetailParameters.LedgerFilePath).GetClientDetail());
            }
            else if (obj is GetTrialBalanceParameters getTrialBalanceParameters)
            {
                RunMethod(getTrialBalanceParameters.TempFilePath, () => new PelvetroService(getTrialBalanceParameters.LedgerFilePath).GetTrialBalance(getTrialBalanceParameters.StartDate, getTrialBalanceParameters.EndDate, getTrialBalanceParameters.ImportMode));
            }
            else if (obj is GetLedgersParameters getLedgersParameters)
            {
                RunMethod(getLedgersParameters.TempFilePath, () => new PelvetroService(getLedgersParameters.LedgerFilePath).GetLedgers(getLedgersParameters.AccountId, getLedgersParameters.StartDate, getLedgersParameters.EndDate));
            }
            else
            {
                // This throw is reached by a verb class that LoadVerbs found but that has no
                // branch above. Main maps it to exit code 1.
                throw new NotImplementedException();
            }
        }

        private static void HandleErrors(System.Collections.Generic.IEnumerable<Error> errors)
        {
            // The error list is ignored here, because the default parser has already printed the
            // details to the error stream. Main only needs this exception to return 1.
            throw new ArgumentParseException();
        }

        private static void RunMethod<T>(string filePath, Func<T> action)
        {
            try
            {
                // If the call throws, nothing is written, so any existing file at filePath keeps
                // its previous contents.
                var result = action();

                SaveResultToFile(filePath, result);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Failed when executing code.");
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine(ex.StackTrace);

                // The rethrow keeps the original stack after logging, so Main can still map the
                // failure to exit code -1 or 1.
                throw;
            }
        }

        private static void SaveResultToFile<T>(string filePath, T result)
        {
            var resultAsJson = JsonConvert.SerializeObject(result);

            // StreamWriter creates the file or overwrites it, so after each run the file holds
            // only this result's JSON.
            using (StreamWriter streamWriter = new StreamWriter(filePath))
            {
                streamWriter.Write(resultAsJson);
            }
        }
    }
}
