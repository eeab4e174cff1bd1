/*
 * A marker attribute for properties that carries no data of its own.
 */
using System;

namespace Workpapers.Next.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SanitizeHtmlAttribute: Attribute
    {}
}
