/*
 * Runs SQL queries against an XPA file through OleDb and maps each result row to an object with
 * DataReaderExtensions.SelectAs. Every call opens its own connection and closes it before
 * returning. Results are fully read into a list first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;

namespace Workpapers.Next.PelvetroServices {
    internal class XpaRepository    {       
        private readonly string _connectionString;

        internal XpaRepository(string fileLocation)
        {
            _connectionString = GetConnectionString(fileLocation);            
        }

        private static string GetConnectionString(string fileLocation)            
        {
            // A 32-bit process uses the Jet 4.0 provider and a 64-bit process uses the ACE 12.0
            // provider, which must be installed separately.
            return !System.Environment.Is64BitProcess ?
                $"Provider=Microsoft.Jet.OLEDB.4.0; Data Source={fileLocation}" :
                $"Provider=Microsoft.ACE.OLEDB.12.0; Data Source={fileLocation}";
        }

        private OleDbConnection GetConnection()
        {
            return new OleDbConnection(_connectionString);
        }

        internal List<T> SelectQuery<T>(string query, Dictionary<string, string> queryParams = null)
        {           
            try
            {
                using (var conn = GetConnection())
                {
                    using (var cmd = new OleDbCommand(query, conn))
                    {
                        try
                        {
                            if (queryParams != null)
                            {
                                foreach (var kvp in queryParams)
                                {
                                    // Every value is added as a string. OleDb matches values to
                                    // placeholders by position, not by name.
                                    cmd.Parameters.AddWithValue(kvp.Key, kvp.Value);
                                }
                            }
                            conn.Open();
                            using (var reader = cmd.ExecuteReader())
                            {
                                // ToList reads every row while the reader and connection are still
                                // open, which is needed because SelectAs is lazy.
                                return reader.SelectAs<T>().ToList();
                            }
                        }
                        finally
                        {
                            try
                            {
                                // A failure on close is swallowed so it cannot replace the result
                                // or an exception already in flight.
                                conn.Close();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (InvalidOperationException e)
            {
                // A missing ACE provider shows up as an InvalidOperationException that names it,
                // and that is turned into a message about installing the drivers. Any other
                // InvalidOperationException is rethrown unchanged.
                if (e.Message.Contains("Microsoft.ACE.OLEDB.12.0"))
                {
                    throw new ArgumentException(
                        "In order to connect to Pelvetro from a 64 bit appliction, you must intall Office System Drivers with the Microsoft.ACE.OLEDB.12.0 provider");
                }


                throw;
            }
        }
    }
}
