/*
 * Input for an office's names, ABN, address and code; DefaultJurisdiction is nullable, so an
 * office need not set one.
 */
using Workpapers.Next.Core.Enums;

namespace Workpapers.Next.DTOs.Firms
{
    public class OfficeModel
    {
        public string Name { get; set; }
        public string TradingName { get; set; }
        public string Abn { get; set; }
        public AddressDto Address { get; set; }
        public string Code { get; set; }
        public Jurisdiction? DefaultJurisdiction { get; set; }
    }
}
