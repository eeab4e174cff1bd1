/*
 * Tax agent id, number and Abn, software subscription id, and client Abn and branch, all held as
 * text.
 */
namespace Workpapers.Next.DTOs.Dataverse  
{
    public class TaxAgentInfoDto
    {
        public string TaxAgentId { get; set; }

        public string TaxAgentNumber { get; set; }

        public string TaxAgentAbn { get; set; }

        public string SoftwareSubscriptionId { get; set; }

        public string ClientAbn { get; set; }

        public string ClientAbnBranch { get; set; }

    }
}
