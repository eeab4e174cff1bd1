/*
 * Update input carries quantity, expiry, trial flag, comments and wholesaler and starter pack ids,
 * with Id, Quantity and ExpiryDate nullable. Creation adds the firm and product set ids.
 */
namespace Workpapers.Next.DTOs.Firms;

public class SubscriptionUpdateModel
{
    public int? Id { get; set; }
    public int? Quantity { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public int WholesalerId { get; set; }
    public int StarterPackId { get; set; }
    public bool IsTrial { get; set; }
    public string Comments { get; set; }
}

public class SubscriptionCreateModel : SubscriptionUpdateModel
{
    public Guid FirmId { get; set; }
    public int ProductSetId { get; set; }
}
