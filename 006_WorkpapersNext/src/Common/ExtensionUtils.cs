using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Serilog;
using Workpapers.Next.Core.Extensions;

namespace Workpapers.Next.Common
{
    /// <summary>
    /// Extension helpers used across the add-in.
    /// </summary>
    public static class ExtensionUtils
    {
        /// <summary>
        /// The message of the exception that says what went wrong: wrappers such as
        /// AggregateException and TargetInvocationException are looked through.
        /// </summary>
        public static string GetBestMessage(this Exception ex)
        {
            if (ex == null)
            {
                return string.Empty;
            }

            while ((ex is AggregateException || ex is TargetInvocationException) && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            return string.IsNullOrWhiteSpace(ex.Message) && ex.InnerException != null
                ? GetBestMessage(ex.InnerException)
                : ex.Message;
        }

        /// <summary>
        /// Logs the exception and shows its message to the user.
        /// </summary>
        public static void Show(this Exception ex)
        {
            Log.Error(ex, ex.GetBestMessage());
            System.Windows.Forms.MessageBox.Show(ex.GetBestMessage(), "GalsaLia Smart Workpapers", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        public static string GetDescription(this Enum value)
        {
            return value == null ? null : EnumExtensions.GetDescription(value);
        }

        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return CollectionExtensions.IsEmpty(source);
        }

        public static bool IsNullOrZero(this int? value)
        {
            return !value.HasValue || value.Value == 0;
        }

        public static bool IsNullOrZero(this int value)
        {
            return value == 0;
        }

        /// <summary>
        /// One row for each item and one column for each selector, ready to paste into a range.
        /// </summary>
        public static object[,] To2DArray<T>(this IEnumerable<T> source, params Func<T, object>[] columns)
        {
            var items = source?.ToList() ?? new List<T>();
            var array = new object[items.Count, columns.Length];

            for (var row = 0; row < items.Count; row++)
            {
                for (var column = 0; column < columns.Length; column++)
                {
                    array[row, column] = columns[column](items[row]);
                }
            }

            return array;
        }

        /// <summary>
        /// The first item for each key, in the order of the source.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (seen.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Splits a camel-case name into words, e.g. "TotalGSTPayable" gives "Total GST Payable".
        /// </summary>
        public static string UnCamelCase(this string value)
        {
            return string.IsNullOrEmpty(value)
                ? value
                : Regex.Replace(value, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }

        /// <summary>
        /// Logs the message with the milliseconds since start, for timing the steps of a task.
        /// </summary>
        public static void TimeLog(this DateTime start, string message)
        {
            Log.Debug("{Message} {ElapsedMilliseconds} ms", message, (DateTime.Now - start).TotalMilliseconds);
        }

        public static bool Contains(this string value, string search, StringComparison comparison)
        {
            return value.IndexOf(search, comparison) >= 0;
        }
    }
}
