/*
 * A starter for a product and period, with an optional firm, a storage path and a firm flag. The
 * pack is given both as an integer id and as a nested object.
 */
using System;

namespace Workpapers.Next.DTOs.Templates
{
    public class StarterDto
    {
        public string Name { get; set; }
        public Guid Id { get; set; }
        public Guid ProductId { get; set; }
        public Guid? FirmId { get; set; }
        public DateTime PeriodDate { get; set; }
        public int StarterPackId { get; set; }
        public string StoragePath { get; set; }
        public bool IsFirmStarter { get; set; }

        public StarterPackDto StarterPack { get; set; }
    }
}
