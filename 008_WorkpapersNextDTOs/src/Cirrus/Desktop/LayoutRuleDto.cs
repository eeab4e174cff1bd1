using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Cirrus.Desktop
{
    /// <summary>
    /// One rule in a desktop layout, applied by SortOrder.
    /// </summary>
    public class LayoutRuleDto
    {
        public int Id { get; set; }
        public int SortOrder { get; set; }
        public LayoutRuleMode Mode { get; set; }

        // When mode is account or account range, this is the first account in range.
        public Guid? AccountId { get; set; }

        // When mode is account range, this defines if the rule acts on the sub accounts of the range or not
        public bool ActOnSubAccounts { get; set; }

        // When mode is sub accounts
        public ComparisonOperator WhereChildren { get; set; }
        /// <summary>
        /// Count compared against the children by WhereChildren.
        /// </summary>
        public int? NoOfChildren { get; set; }

        public Account Account { get; set; } // Contains AccountNo/Name
        public string RuleDescription { get; set; } 
    }
}
