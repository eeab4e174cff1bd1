/*
 * Parses a string into a ServiceAccountRole in one of two ways. The first compares each role's
 * description case-insensitively and returns the first match. The second parses an integer value.
 * Both return null when nothing matches or parsing fails.
 */
using System;
using Workpapers.Next.Core.Extensions;

namespace Workpapers.Next.DTOs.Enums
{
    public static class ServiceAccountRoleExtensions
    {
        public static ServiceAccountRole? GetServiceAccountRole(this string description)
        {
            foreach (var role in Enum.GetValues(typeof(ServiceAccountRole)))
            {
                if (((ServiceAccountRole)role).GetDescription()
                    .Equals(description, StringComparison.OrdinalIgnoreCase))
                {
                    return (ServiceAccountRole)role;
                }
            }
            return null;
        }

        public static ServiceAccountRole? GetServiceAccountRoleByValue(this string value)
        {
            if (int.TryParse(value, out var serviceAccountRoleValue))
            {
                // The int is narrowed to byte, and no check is made that the result names a
                // defined role.
                return (ServiceAccountRole)(byte) serviceAccountRoleValue;
            }
            return null;
        }
    }
}
