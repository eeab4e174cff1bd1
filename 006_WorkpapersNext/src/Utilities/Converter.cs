/*
 * Two WPF value converters: one shows enum values by their description text, the other maps
 * booleans to Visibility with an optional inversion.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Workpapers.Next.Common;

namespace Workpapers.Next.Utilities
{
    public class EnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-enum values, including null, pass through unchanged; ConvertBack throws, so
            // bindings using this converter must be one-way.
            return value is Enum ? ((Enum)value).GetDescription() : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }

    public class BooleanToVisibilityConverterWithParam : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a boolean, including null, counts as false and so yields
            // Collapsed, or Visible with "Inverse".
            var val = false;
            if (value is Boolean)
                val = (bool)value; 
            else if (value is bool?)
            {
                var tmp = (bool?)value;
                val = tmp.HasValue ? tmp.Value : false;                
            }

            // Only the exact string "Inverse" flips the mapping; a null or any other string
            // parameter maps true to Visible.
            if ((string)parameter == "Inverse")
            {
                return (!val) ? Visibility.Visible : Visibility.Collapsed;
            }
            return (val) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Visibility)
            {
                if ((string)parameter == "Inverse")
                {
                    return (Visibility)value != Visibility.Visible;
                }
                // Hidden and Collapsed both map back to false here, and input that is not a
                // Visibility returns false whatever the parameter.
                return (Visibility)value == Visibility.Visible;
            }
            return false;
        }
    }

}
