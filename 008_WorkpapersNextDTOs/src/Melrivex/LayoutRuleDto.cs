/*
 * Describes one ordered layout rule: a mode, an optional account given both as an id and as an
 * object, and a child-count condition built from a comparison operator and a nullable count.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Melrivex
{
    public class LayoutRuleDto
    {
        public int Id { get; set; }
        public int SortOrder { get; set; }
        public LayoutRuleMode Mode { get; set; }
        public Guid? AccountId { get; set; }
        public bool ActOnSubAccounts { get; set; }
        public ComparisonOperator WhereChildren { get; set; }
        public int? NoOfChildren { get; set; }
        public Account Account { get; set; }
        public string RuleDescription { get; set; }
    }
}
