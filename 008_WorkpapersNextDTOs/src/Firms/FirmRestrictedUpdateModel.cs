using Workpapers.Next.DTOs.Dataverse;

namespace Workpapers.Next.DTOs.Firms;

/// <summary>
/// These fields are not able to be set by users to firms, they are only set
/// by the licensing service from Dataverse
/// </summary>
public class FirmRestrictedUpdateModel : FirmUpdateModel
{
    /// <summary>
    /// Every flag defaults to false, so any field left out of a request clears it.
    /// </summary>
    public bool Inactive { get; set; }
    public bool IsTrialV2 { get; set; }
    public bool IsTrialV3 { get; set; }
    public string CrmId { get; set; }
    public DateTime? ExpiryV2 { get; set; }
    public DateTime? ExpiryV3 { get; set; }
    public bool HasWorkpapers2License { get; set; }
    public bool HasWorkpapers3License { get; set; }
    public DataverseProduct? Product { get; set; }
}
