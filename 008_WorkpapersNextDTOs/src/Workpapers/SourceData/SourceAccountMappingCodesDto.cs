/*
 * Mapping code and sub-code for one source account, referenced by its Guid ID.
 */
using System;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    public class SourceAccountMappingCodesDto
    {
        public Guid SourceAccountId { get; set; }
        public string MappingCode { get; set; }
        public string MappingSubCode { get; set; }
    }
}
