/*
 * ProductLightDto gives a product's Guid and int ids, name, description, live flag and
 * subscription unit. ProductDto adds the product's sections in light form.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Templates;

namespace Workpapers.Next.DTOs
{
    public class ProductDto : ProductLightDto
    {
        public IEnumerable<SectionLightDto> Sections { get; set; }
    }

    public class ProductLightDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int ExcelId { get; set; }
        public string Description { get; set; }
        public bool IsLive { get; set; }
        public SubscriptionUnit SubscriptionUnit { get; set; }
    }
}
