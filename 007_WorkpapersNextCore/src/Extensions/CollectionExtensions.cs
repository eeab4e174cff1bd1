using System;
using System.Collections.Generic;
using System.Linq;

namespace Workpapers.Next.Core.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// False when the sequence is null or holds no item (matching the predicate, if given).
        /// </summary>
        public static bool NotNullAny<T>(this IEnumerable<T> source, Func<T, bool> predicate = null)
        {
            if (source == null) return false;
            return predicate == null ? source.Any() : source.Any(predicate);
        }

        /// <summary>
        /// True when the sequence is null or holds no item.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return !source.NotNullAny();
        }
    }
}
