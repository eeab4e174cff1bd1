/*
 * Declares two property attributes and the reflection helpers that read them back. One tags a
 * property with a RepositoryMode and the other with a DataType. Each helper returns the
 * attribute's value, or Unspecified when the property carries none.
 */
using System;
using System.Linq;

namespace Workpapers.Next.Model
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PropertyRepositoryMode : Attribute
    {
        public RepositoryMode RepositoryMode { get; private set; }
        public PropertyRepositoryMode(RepositoryMode dataType)
        {
            RepositoryMode = dataType;
        }
    }
    
    public static class RepositoryModeMethods
    {
        public static RepositoryMode GetRepositoryMode(this System.Reflection.PropertyInfo pi)
        {
            return GetPropertyRepositoryMode(pi);
        }
        
        private static RepositoryMode GetPropertyRepositoryMode(System.Reflection.PropertyInfo pi)
        {
            var arrAttributes = pi.GetCustomAttributes(false);
            if (arrAttributes.Length > 0)
            {
                // Matches by the attribute's type name rather than its type. The pattern match
                // then also requires the found object to be this class, and falls through to
                // Unspecified otherwise.
                if (arrAttributes.FirstOrDefault(x => x.GetType().Name == "PropertyRepositoryMode") is PropertyRepositoryMode formulaOveride)
                {
                    return formulaOveride.RepositoryMode;
                }
            }

            return RepositoryMode.Unspecified;
        }
    }

    /// <summary>
    /// AllowMultiple is true, but GetPropertyDataType returns only one PropertyDataType per
    /// property: the first that FirstOrDefault finds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class PropertyDataType : Attribute
    {
        public DataType DataType { get; private set; }

        public PropertyDataType(DataType dataType)
        {
            DataType = dataType;
        }
    }

    public static class PropertyDataTypeMethods
    {
        public static DataType GetDataType(this System.Reflection.PropertyInfo pi)
        {
            return GetPropertyDataType(pi);
        }

        public static DataType GetPropertyDataType(System.Reflection.PropertyInfo pi)
        {
            var arrAttributes = pi.GetCustomAttributes(false);
            if (arrAttributes.Length > 0)
            {
                // Same name-then-type match as the repository-mode reader, so a property with no
                // matching attribute reads as DataType.Unspecified.
                if (arrAttributes.FirstOrDefault(x => x.GetType().Name == "PropertyDataType") is PropertyDataType formulaOveride)
                {
                    return formulaOveride.DataType;
                }
            }

            return DataType.Unspecified;
        }
    }

}
