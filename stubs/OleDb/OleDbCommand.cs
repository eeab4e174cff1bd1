// Stands in for System.Data.OleDb.OleDbCommand with the Jet/ACE OLE DB provider, which Mono lacks.
// The Access SQL is run on the SQLite file: "TOP n" becomes "LIMIT n", and the parameters, named
// or "?", bind by position as OLE DB binds them.
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    internal sealed class OleDbCommand : IDisposable
    {
        private static readonly Regex Top = new Regex(@"^\s*select\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase);
        private static readonly Regex Parameter = new Regex(@"@\w+|\?");

        private readonly string _commandText;
        private readonly OleDbConnection _connection;

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            _commandText = commandText;
            _connection = connection;
        }

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public DbDataReader ExecuteReader()
        {
            var commandText = _commandText;
            var top = Top.Match(commandText);
            if (top.Success)
            {
                commandText = "SELECT " + commandText.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
            }

            var position = 0;
            commandText = Parameter.Replace(commandText, m => "@p" + position++);
            if (position != Parameters.Count)
            {
                throw new InvalidOperationException($"The query has {position} parameters but {Parameters.Count} values were given.");
            }

            // The SQLite command stays with the reader it returns, and goes when the connection closes.
            var command = new SQLiteCommand(commandText, _connection.Connection);
            for (var i = 0; i < Parameters.Count; i++)
            {
                command.Parameters.AddWithValue("@p" + i, Parameters[i].JetValue);
            }

            return command.ExecuteReader();
        }

        public void Dispose()
        {
        }
    }
}
