using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.CustomStatus
{
    /// <summary>
    /// Common shape for returned statuses; subclasses add the system status kind.
    /// </summary>
    public class CustomStatusDto
    {
        public StatusType StatusType { get; set; }
        public Guid Id { get; set; }
        /// <summary>
        /// Position of the status within its list.
        /// </summary>
        public int SortOrder { get; set; }

        public string Name { get; set; }      // Display name
        public string Icon { get; set; }     // Symbol of some sort?
        public string Colour { get; set; }     // RRGGBB or AARRGGBB hex colour string
        public string Code { get; set; }
    }
}
