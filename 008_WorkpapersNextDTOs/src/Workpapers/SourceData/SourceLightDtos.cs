using Workpapers.Next.DTOs.Cirrus.SourceData;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    /// <summary>
    /// The source a binder or account was imported from; the same shape as the Cirrus Source.
    /// </summary>
    public class SourceLightDto : Source
    {
    }

    /// <summary>
    /// The source a binder is exported to; BinderUpdateModel sets it by its Id.
    /// </summary>
    public class ExportSourceLightDto : SourceLightDto
    {
    }

    /// <summary>
    /// Kind of source system; the same shape as the Cirrus SourceType.
    /// </summary>
    public class SourceTypeDto : SourceType
    {
    }
}
