using System;
using System.ComponentModel;
using System.Linq;

namespace Workpapers.Next.Core.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the member's [Description], else the member's name; an undefined value
        /// gives its number.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            var attribute = field?.GetCustomAttributes(typeof(DescriptionAttribute), false)
                .OfType<DescriptionAttribute>()
                .FirstOrDefault();
            return attribute?.Description ?? name;
        }

        /// <summary>
        /// As GetDescription; null when the value is null.
        /// </summary>
        public static string GetDescription<T>(this T? value) where T : struct, Enum
        {
            return value.HasValue ? value.Value.GetDescription() : null;
        }
    }
}
