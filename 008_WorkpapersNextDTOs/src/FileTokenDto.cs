/*
 * Records a token issued for a file, with its creation time and a flag marking it invalid.
 */
using System;

namespace Workpapers.Next.DTOs
{
    public class FileTokenDto
    {
        public Guid Id { get; set; }
        public string FileId { get; set; }
        public string FileName { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsInvalid { get; set; }
    }
}
