/*
 * Describes a starter with its product, period date and starter pack; the pack is given both as an
 * id and as an object.
 */
using System;

namespace Workpapers.Next.DTOs
{
    public class StarterDto
    {
        public string Name { get; set; }
        public Guid Id { get; set; }
        public Guid ProductId { get; set; }
        /// <summary>
        /// It is nullable, and IsFirmStarter is kept as a separate flag.
        /// </summary>
        public Guid? FirmId { get; set; }
        public DateTime PeriodDate { get; set; }
        public int StarterPackId { get; set; }
        public string StoragePath { get; set; }
        public bool IsFirmStarter { get; set; }
        public StarterPackDto StarterPack { get; set; }
    }
}
