/*
 * Bundles a firm, a user and the firm's options with the product's Excel id, a licensed flag and a
 * message.
 */
namespace Workpapers.Next.DTOs
{
	public class LicensingPackage
	{
		public Firm Firm { get; set; }
		public User User { get; set; }
		public int ProductExcelId { get; set; }
		public bool IsLicensed { get; set; }
		public string LicensedMessage { get; set; }
		public FirmOptions Options { get; set; }
	}
}
