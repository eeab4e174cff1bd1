/*
 * Holds the identifying names of a party (first, last, legal and trading) plus its TFN.
 */
namespace Workpapers.Central.Model.Common
{
    public class Entity
    {
        public string TFN { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string LegalName { get; set; }

        public string TradingName { get; set; }
    }
}
