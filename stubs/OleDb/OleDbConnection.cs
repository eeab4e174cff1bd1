// Stands in for System.Data.OleDb.OleDbConnection with the Jet/ACE OLE DB provider, which Mono lacks
// ("OleDb is not implemented"). The ledger file named by "Data Source" is opened as a SQLite file
// holding the ledger's tables, through System.Data.SQLite. The ledger reader (010) builds these files
// as its own source on a non-Windows build, so they are internal to it.
using System;
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.OleDb
{
    internal sealed class OleDbConnection : IDisposable
    {
        internal SQLiteConnection Connection { get; }

        public OleDbConnection(string connectionString)
        {
            var oleDbSettings = new DbConnectionStringBuilder { ConnectionString = connectionString };

            // Jet refuses a file that is not there; SQLite would create an empty one instead.
            Connection = new SQLiteConnection(new SQLiteConnectionStringBuilder
            {
                DataSource = (string)oleDbSettings["Data Source"],
                FailIfMissing = true
            }.ToString());
        }

        public void Open()
        {
            Connection.Open();
        }

        public void Close()
        {
            Connection.Close();
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }
}
