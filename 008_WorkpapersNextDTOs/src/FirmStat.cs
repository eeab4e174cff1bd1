/*
 * Extends Firm with counts of licensed and active users and of licensed and active connections.
 */
namespace Workpapers.Next.DTOs
{
	public class FirmStat : Firm
	{
		public int NoOfLicensedUsers { get; set; }
		public int NoOfActiveUsers { get; set; }
		public int NoOfLicensedConnections { get; set; }
		public int NoOfActiveConnections { get; set; }
	}
}
