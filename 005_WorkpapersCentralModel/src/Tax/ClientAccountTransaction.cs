/*
 * One transaction on a client account, keyed by a string Id and a LinkedTransactionId; its dates,
 * Amount and RunningBalance are nullable, so a missing value stays distinct from zero.
 */
using System;
using Workpapers.Central.Model.Base;

namespace Workpapers.Central.Model.Tax
{
    public class ClientAccountTransaction :IModel
    {
        public string Id { get; set; }
        public string LinkedTransactionId { get; set; }
        public string RoleCode { get; set; }
        public DateTime? ProcessDate { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public string Description { get; set; }
        public decimal? Amount { get; set; }
        public decimal? RunningBalance { get; set; }
        public string GroupingCode { get; set; }
    }
}
