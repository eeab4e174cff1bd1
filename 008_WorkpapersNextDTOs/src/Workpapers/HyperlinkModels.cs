/*
 * Input shapes for hyperlinks: the update model holds the editable link fields, and the create
 * model adds ParentId so a new link can be placed under a parent.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers
{
    public class HyperlinkUpdateModel
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public Guid? DocumentId { get; set; }
        public string FileExtension { get; set; }
        public HyperlinkFileType? HyperlinkFileType { get; set; }
    }

    public class HyperlinkCreateModel : HyperlinkUpdateModel
    {
        public Guid ParentId { get; set; }
    }
}
