/*
 * Identifies a section by id, name and reference, together with its owning product's id and name.
 */
using System;

namespace Workpapers.Next.DTOs
{
    public class SectionLightDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Reference { get; set; }
        public Guid ProductId { get; set; }
        public string ProductName { get; set; }
    }
}
