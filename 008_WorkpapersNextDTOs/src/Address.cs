/*
 * Holds a postal address as separate parts and renders them as one comma-separated line.
 */
using System.Linq;

namespace Workpapers.Next.DTOs
{
	public class Address
	{
		public string AddressLine1 { get; set; }
		public string AddressLine2 { get; set; }
		public string AddressLine3 { get; set; }
		public string State { get; set; }
		public string Suburb { get; set; }
		public string PostCode { get; set; }

		public override string ToString()
		{
			// Parts are joined in this fixed order, with State before Suburb, and null or empty
			// parts are dropped. For example, AddressLine1 "1 Main St", State "NSW" and PostCode
			// "2000" give "1 Main St, NSW, 2000", and an address with no parts set gives an empty
			// string.
			string[] addressArray = { AddressLine1, AddressLine2, AddressLine3, State, Suburb, PostCode };
			return string.Join(", ", addressArray.Where(s => !string.IsNullOrEmpty(s)));
		}
	}
}
