/*
 * Pairs an entity id with its position in a sort order.
 */
using System;

namespace Workpapers.Next.DTOs
{
    public class SortedEntityDto
    {
        public Guid Id { get; set; }
        public int SortOrder { get; set; }
    }
}
