// Stands in for System.Data.OleDb.OleDbParameterCollection and OleDbParameter with the Jet/ACE
// OLE DB provider, which Mono lacks. Values are held in the order they are added, the order
// OleDbCommand binds them in.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace System.Data.OleDb
{
    internal sealed class OleDbParameterCollection
    {
        private readonly List<OleDbParameter> _parameters = new List<OleDbParameter>();

        public int Count => _parameters.Count;

        public OleDbParameter this[int index] => _parameters[index];

        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new OleDbParameter { ParameterName = parameterName, Value = value };
            _parameters.Add(parameter);
            return parameter;
        }
    }

    internal sealed class OleDbParameter
    {
        private static readonly string[] JetDateFormats = { "dd/MM/yyyy", "d/M/yyyy", "dd/MM/yyyy HH:mm:ss", "d/M/yyyy H:mm:ss" };

        public string ParameterName { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Jet turns a day-first date string compared with a date column into a date. The SQLite
        /// file holds dates as ISO text, so the string becomes ISO text: "yyyy-MM-dd" at midnight,
        /// else with the time.
        /// </summary>
        internal object JetValue
        {
            get
            {
                if (Value is string text && DateTime.TryParseExact(text, JetDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                {
                    return date.TimeOfDay == TimeSpan.Zero ? date.ToString("yyyy-MM-dd") : date.ToString("yyyy-MM-dd HH:mm:ss");
                }
                return Value ?? DBNull.Value;
            }
        }
    }
}
