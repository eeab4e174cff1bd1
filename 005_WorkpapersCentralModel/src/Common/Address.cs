/*
 * Holds a postal address and renders it either as one comma-separated line or as a multi-line
 * block. Both forms skip empty street lines and country but always emit a line of suburb,
 * upper-cased state and postcode.
 */
using System.Collections.Generic;
using System.Text;

namespace Workpapers.Central.Model.Common
{
    public class Address
    {
        public string Line1 { get; set; }

        public string Line2 { get; set; }

        public string Line3 { get; set; }

        public string Suburb { get; set; }

        public string State { get; set; }

        public string PostCode { get; set; }

        public string Country { get; set; }

        /// <summary>
        /// Null or empty Line1–Line3 and Country are dropped, but the suburb line is always added,
        /// so an all-null address gives two spaces. Example: Line1 "1 Main St", Suburb "Town",
        /// State "nsw", PostCode "2000" gives "1 Main St, Town NSW 2000".
        /// </summary>
        public override string ToString()
        {
            var lines = new List<string>();
            if (!string.IsNullOrEmpty(Line1))
            {
                lines.Add(Line1);
            }
            if (!string.IsNullOrEmpty(Line2))
            {
                lines.Add(Line2);
            }
            if (!string.IsNullOrEmpty(Line3))
            {
                lines.Add(Line3);
            }
            lines.Add($"{Suburb} {State?.ToUpper()} {PostCode}");
            if (!string.IsNullOrEmpty(Country))
            {
                lines.Add(Country);
            }
            return string.Join(", ", lines);
        }

        /// <summary>
        /// Uses the same parts and order as ToString, but puts each on its own line, and every line
        /// ends with Environment.NewLine, including the last.
        /// </summary>
        public string ToStandardLayoutString()
        {
            var str = new StringBuilder();
            if (!string.IsNullOrEmpty(Line1))
            {
                str.AppendLine(Line1);
            }
            if (!string.IsNullOrEmpty(Line2))
            {
                str.AppendLine(Line2);
            }
            if (!string.IsNullOrEmpty(Line3))
            {
                str.AppendLine(Line3);
            }
            str.AppendFormat("{0} {1} {2}" + System.Environment.NewLine, Suburb, State?.ToUpper(), PostCode);
            if (!string.IsNullOrEmpty(Country))
            {
                str.AppendLine(Country);
            }

            return str.ToString();
        }
    }
}
