/*
 * Usage event named RetrieveGeneralLedgerFromConnection that records the ApiType used for the
 * connection.
 */
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.Utilities.Reporting
{
    public class GeneralLedgerConnectionEvent : ReportEventBase
    {
        public GeneralLedgerConnectionEvent(ApiType apiType) : base("RetrieveGeneralLedgerFromConnection")
        {
            ApiType = apiType;
        }
        
        public ApiType ApiType { get; }
    }
}
