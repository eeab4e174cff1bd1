using System;
using System.Text.RegularExpressions;
using Serilog;


namespace Workpapers.Next.Utilities
{
    /// <summary>
    /// Guards values written to spreadsheet cells against being read as formulas. A string that
    /// starts with -, =, + or @, or has one of them right after a comma or semicolon, gets a
    /// leading apostrophe, which Excel takes as a mark for plain text. Strings that parse as a
    /// decimal and all non-string values pass through unchanged.
    /// </summary>
    public static class ValueSanitiser
    {
        private const string Pattern = @"^[-=+@]|,[-=+@]|;[-=+@]";
        private const string EscapeQuote = "'";

        public static object Sanitise(this object value)
        {
            if (value is string asString)
            {
                // Parsed with the current culture. For example, "-12.5" is returned as is, while
                // "=SUM(A1)" goes on to become "'=SUM(A1)".
                if (decimal.TryParse(asString, out _))
                {
                    // Decimal can start with +/-
                    return value;
                }

                if (Regex.IsMatch(asString, Pattern))
                {
                    Log.Warning("[ValueSanitiser] Sanitised value {Value}", value);
                    return EscapeQuote + asString;
                }
            }

            return value;
        }

        /// <summary>
        /// Returns a new array of the same shape, and the input array is not modified.
        /// </summary>
        public static object[,] Sanitise(object[,] values)
        {
            int rows = values.GetLength(0);
            int cols = values.GetLength(1);

            var sanitised = new object[rows, cols];
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    sanitised[row, col] = Sanitise(values[row, col]);
                }
            }

            return sanitised;
        }
    }
}
