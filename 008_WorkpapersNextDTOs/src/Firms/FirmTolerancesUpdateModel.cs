/*
 * Input for changing a firm's tolerance and per-account-type settings; the tolerance may be null.
 */
using Workpapers.Next.DTOs.Workpapers;

namespace Workpapers.Next.DTOs.Firms;

public class FirmTolerancesUpdateModel
{
    public decimal? Tolerance { get; set; }
    public List<FirmAccountTypeModel> FirmAccountTypes { get; set; }
}
