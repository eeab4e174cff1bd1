/*
 * A light view of a product set: its id, name, subscription unit, a trial-grant flag and its
 * products.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs
{
    public class ProductSetLightDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DTOs.Enums.SubscriptionUnit SubscriptionUnit { get; set; }
        public bool GrantedWithTrial { get; set; }
        public IEnumerable<ProductLightDto> Products { get; set; }
    }
}
