/*
 * FirmAccountTypeDto adds an optional tolerance to a light account type. FirmAccountTypeModel
 * carries only the type id and that tolerance.
 */
using Workpapers.Next.DTOs.Workpapers.SourceData;
using System.Text.Json.Serialization;
using Workpapers.Next.Core.Utilities;

namespace Workpapers.Next.DTOs.Workpapers
{
    public class FirmAccountTypeDto : AccountTypeLightDto
    {
        public decimal? Tolerance { get; set; }
    }

    public class FirmAccountTypeModel
    {
        public int Id { get; set; }
        public decimal? Tolerance { get; set; }
    }
}
