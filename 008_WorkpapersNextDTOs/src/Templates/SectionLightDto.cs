using System;

namespace Workpapers.Next.DTOs.Templates
{
    /// <summary>
    /// Section
    /// </summary>
    public class SectionLightDto
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Section name.
        /// </summary>
        /// <example>BS</example>
        public string Name { get; set; }

        /// <summary>
        /// Reference.
        /// </summary>
        /// <example>BS-1</example>
        public string Reference { get; set; }

        /// <summary>
        /// Product Id.
        /// </summary>
        /// <example>00000000-0000-0000-0000-000000000000</example>
        public Guid ProductId { get; set; }

        /// <summary>
        /// Product name.
        /// </summary>
        /// <example>COMPANY</example>
        public string ProductName { get; set; }
    }
}
