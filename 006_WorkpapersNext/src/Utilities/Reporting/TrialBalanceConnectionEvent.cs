/*
 * Usage event named RetrieveTrialBalanceFromConnection that records the ApiType used and whether
 * the request was a refresh.
 */
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.Utilities.Reporting
{
    public class TrialBalanceConnectionEvent : ReportEventBase
    {
        public TrialBalanceConnectionEvent(ApiType apiType, bool refresh) : base("RetrieveTrialBalanceFromConnection")
        {
            ApiType = apiType;
            Refresh = refresh;
        }

        public ApiType ApiType { get; }
        public bool Refresh { get; }
    }
}
