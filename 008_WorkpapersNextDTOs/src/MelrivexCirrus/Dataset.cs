/*
 * Describes one dataset, linking an Entity and a Source with a period range and last-import
 * details.
 */
using System;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs.MelrivexCirrus
{
    public class Dataset
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Entity Entity { get; set; }
        public Source Source { get; set; }
        /// <summary>
        /// These dates are not nullable, so an unset start or end reads as DateTime.MinValue,
        /// unlike LastImported.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsGroupDataset { get; set; }
        public UserDto LastImportedBy { get; set; }
        public DateTime? LastImported { get; set; }
    }
}
