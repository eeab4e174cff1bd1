/*
 * Maps each row of an open data reader onto a new object of a given type by matching its writable
 * properties to columns. A property reads the column named in its Description attribute, or the
 * column with its own name when there is none. A missing column is tolerated only for names that
 * end in a digit. Objects are produced lazily, one per Read call, so the reader must stay open
 * until enumeration ends; XpaRepository.SelectQuery does this by calling ToList inside its using
 * block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Workpapers.Next.PelvetroServices
{
    internal static class DataReaderExtensions
    {
        internal static IEnumerable<T> SelectAs<T>(this IDataReader reader)
        {
            while (reader.Read())
            {
                // T needs a parameterless constructor, and any property with no matching value
                // keeps its default.
                var result = Activator.CreateInstance<T>();
                foreach (var p in typeof(T).GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
                {
                    if (p.CanWrite)
                    {
                        var mappedName = p.Name;
                        var nameMap = p.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false)
                            .Cast<System.ComponentModel.DescriptionAttribute>()
                            .FirstOrDefault();
                        if (!string.IsNullOrEmpty(nameMap?.Description))
                        {
                            mappedName = nameMap.Description;
                        }

                        if (string.IsNullOrEmpty(mappedName))
                        {
                            throw new ArgumentException("Unable to map empty column name for " + p.Name);
                        }

                        // A name that ends in a digit is optional: a property mapped to "Balance2"
                        // is skipped when no such column exists. Any other missing column makes
                        // the indexer fail, and that failure is reported as an ArgumentException.
                        var hasPropertySuffixAsNumber = Int32.TryParse(mappedName.Last().ToString(), out var skipNumber);

                        if (hasPropertySuffixAsNumber && !HasColumn(reader, mappedName))
                        {
                            continue;
                        }

                        try
                        {
                            var value = reader[mappedName];

                            // A database null leaves the property at its default and is not
                            // converted.
                            if (!Equals(value, DBNull.Value))
                            {
                                try
                                {
                                    p.SetValue(result, Convert.ChangeType(value, p.PropertyType), null);
                                }
                                catch
                                {
                                    throw new ArgumentException(
                                        $"Error attempting to set {mappedName} to value of {value}");
                                }
                            }
                        }
                        catch (ArgumentException)
                        {
                            // Rethrown unchanged so that the setter message above is not replaced
                            // by the generic retrieval message below.
                            throw;
                        }
                        catch (Exception)
                        {
                            throw new ArgumentException("Error attempting to retrieve value from " + mappedName);
                        }
                    }
                }

                yield return result;
            }
        }

        private static bool HasColumn(this IDataReader reader, string columnName)
        {
            for (var i = 0; i < reader.FieldCount; i++)
            {
                // The comparison ignores case, so a mapped name of "balance2" finds a column named
                // "Balance2".
                if (reader.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
