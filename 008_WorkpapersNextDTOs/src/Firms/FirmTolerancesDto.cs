/*
 * Returns a firm's overall tolerance, which may be null, together with its per-account-type
 * settings.
 */
using Workpapers.Next.DTOs.Workpapers;

namespace Workpapers.Next.DTOs.Firms;

public class FirmTolerancesDto
{
    public Guid Id { get; set; }
    public decimal? Tolerance { get; set; }
    public List<FirmAccountTypeDto> FirmAccountTypes { get; set; }
}
