/*
 * Usage event named RollOverOpeningBalances that carries the product id supplied by the caller.
 */
namespace Workpapers.Next.Utilities.Reporting
{
    public class RollOverOpeningBalancesEvent : ReportEventBase
    {
        public RollOverOpeningBalancesEvent(int productId) : base("RollOverOpeningBalances")
        {
            ProductId = productId;
        }

        public int ProductId { get; }
    }
}
