/*
 * Places a policy within a firm report setting, giving its position, whether it is included by
 * default, whether it is inactive, and the policy itself.
 */
using System;

namespace Workpapers.Next.DTOs.Cirrus.Desktop
{
    public class OrderedPolicy
    {
        public Guid Id { get; set; }
        public int FirmReportSettingId { get; set; }
        public Guid PolicyId { get; set; }
        public int SortOrder { get; set; }
        public bool IncludeByDefault { get; set; }
        public bool Inactive { get; set; }
        public Policy Policy { get; set; }
    }
}
