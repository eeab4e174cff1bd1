/*
 * Ranks a firm, given by Guid and name, by a count.
 */
using System;

namespace Workpapers.Next.DTOs.Stats
{
    public class TopFirmStat
    {
        public Guid FirmId { get; set; }

        public string FirmName { get; set; }

        public int Count { get; set; }
    }
}
