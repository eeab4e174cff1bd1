/*
 * Holds a postal address as separate parts and renders it as one comma-separated line.
 */
using System.Linq;

namespace Workpapers.Next.DTOs
{
    public class AddressDto
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string State { get; set; }
        public string Suburb { get; set; }
        public string PostCode { get; set; }

        public override string ToString()
        {
            // Parts are joined in the order listed, with State before Suburb. Null or empty parts
            // are dropped, so "1 Main St", null, "" and State "VIC" give "1 Main St, VIC". When
            // every part is empty the result is an empty string.
            var components = new[]
                {AddressLine1, AddressLine2, AddressLine3, State, Suburb, PostCode}.Where(s => !string.IsNullOrEmpty(s));
            return string.Join(", ", components);
        }
    }
}
