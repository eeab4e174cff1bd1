/*
 * Data shapes for hyperlinks. HyperlinkDto carries a link with its optional document reference,
 * file details and the parent it belongs to. DocumentHyperlinkUpdateDto carries one title to apply
 * across a set of binders.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers
{
    /// <summary>
    /// Only the properties common to HyperlinkWithPaths and HyperlinkFlatDto are present here
    /// </summary>
    public class HyperlinkDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Nullable, unlike Id and ParentId, so a hyperlink can exist with no document attached.
        /// </summary>
        public Guid? DocumentId { get; set; }
        public string FileExtension { get; set; }
        public HyperlinkFileType? HyperlinkFileType { get; set; }
        public ParentType ParentType { get; set; }
        public Guid ParentId { get; set; }
    }

    public class DocumentHyperlinkUpdateDto
    {
        public Guid[] BinderIds { get; set; }
        public string Title { get; set; }
    }
}
