/*
 * Four enums for panels, template origin, template type and workpaper kinds. System.ComponentModel
 * supplies the Description attribute used on WorkpaperType.
 */
using System.ComponentModel;

namespace Workpapers.Next.Common
{
    public enum PanelType
    {
        FirstChoice,
        Worksheet,
        InternalSheet,
        SmartLink,
        MultipleSheet,
        Chat,
        FileSources,
        ClassFunds
    }

    internal enum TemplateLocation
    {
        Local,
        Cloud
    }

    internal enum TemplateType
    {
        IxsaLia,
        Firm
    }

    /// <summary>
    /// Description attributes hold display text, such as "Smart Link" for SmartLink. Worksheet,
    /// Duplicate and SelectionCancelled have no Description.
    /// </summary>
    public enum WorkpaperType
    {
        Worksheet,
        [Description("Hyperlink")]
        Link,
        [Description("Smart Link")]
        SmartLink,
        [Description("Existing Sheet")]
        LinkSheet,
        [Description("External Sheet")]
        ExternalSheet,
        [Description("Comment")]
        Comment,
        Duplicate,
        [Description("Undownloaded Template")]
        UndownloadedTemplate,
        SelectionCancelled
    }
}
