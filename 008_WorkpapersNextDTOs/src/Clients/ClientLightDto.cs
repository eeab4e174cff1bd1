using System.Text.Json.Serialization;
using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Clients
{
    /// <summary>
    /// Client shape for lists and pickers, adding names, identifiers, contact details, parent and
    /// office.
    /// </summary>
    public class ClientLightDto : ClientUltraLightDto
    {
        /// <summary>
        /// Name, number and contact fields are omitted from the JSON when null, so list views that
        /// leave them unset stay compact.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string FirstName { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string LastName { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string TradingName { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string BusinessNumber { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string IncorporationNumber { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string TaxNumber { get; set; }

        /// <summary>
        /// The email address of the contact. Not included in general list views.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Email { get; set; }

        /// <summary>
        /// The phone number of the contact. Not included in general list views.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Telephone { get; set; }

        /// <summary>
        /// The mobile number of the contact. Not included in general list views.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Mobile { get; set; }

        /// <summary>
        /// Parent client in its smallest shape, so the parent's own parent is not nested.
        /// </summary>
        public ClientUltraLightDto ParentClient { get; set; }

        /// <summary>
        /// Office the client belongs to, in its light shape.
        /// </summary>
        public OfficeLightDto Office { get; set; }

        /// <summary>
        /// ATF jurisdiction.  Currently, the client can have only 1 personal or entity jurisdiction.  PM-5241 (personal case)
        /// </summary>
        public Jurisdiction? PrimaryJurisdiction { get; set; }
    }
}
