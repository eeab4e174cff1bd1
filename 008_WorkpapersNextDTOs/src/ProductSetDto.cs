/*
 * Groups light products under one int-keyed set, with a subscription unit and a flag saying
 * whether a trial grants the set.
 */
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs
{
    public class ProductSetDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public SubscriptionUnit SubscriptionUnit { get; set; }
        public bool GrantedWithTrial { get; set; }
        public IEnumerable<ProductLightDto> Products { get; set; }
    }
}
