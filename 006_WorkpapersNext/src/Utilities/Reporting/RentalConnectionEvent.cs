/*
 * Usage event named RetrieveRentalsFromConnection that records the ApiType used for the
 * connection.
 */
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.Utilities.Reporting
{
    public class RentalConnectionEvent : ReportEventBase
    {
        public RentalConnectionEvent(ApiType apiType) : base("RetrieveRentalsFromConnection")
        {
            ApiType = apiType;
        }
        
        public ApiType ApiType { get; }
    }
}
