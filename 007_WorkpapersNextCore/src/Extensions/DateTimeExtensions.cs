using System;

namespace Workpapers.Next.Core.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Shifts a stored (UTC) date by the user's offset from UTC, giving the user's local time.
        /// </summary>
        public static DateTime AdjustDateTimeForOffset(this DateTime date, TimeSpan offset)
        {
            return date.Add(offset);
        }
    }
}
