/*
 * Job types in light, full and input form. The light DTO is the base that JobTypeDto extends with
 * scheduling defaults, ordering and an inactive flag.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers
{
    public class JobTypeLightDto
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public bool IsReportingPeriod { get; set; }
    }

    public class JobTypeDto : JobTypeLightDto
    {
        public string DefaultName { get; set; }
        /// <summary>
        /// Nullable along with DaysAfterReportDate and DefaultReportFrequency, so a job type can
        /// have no scheduling defaults.
        /// </summary>
        public ScheduleType? ScheduleType { get; set; }
        public int? DaysAfterReportDate { get; set; }
        public Frequency? DefaultReportFrequency { get; set; }
        public int SortOrder { get; set; }
        public bool Inactive { get; set; }
    }

    /// <summary>
    /// Input shape holding the JobTypeDto fields without Id; it does not inherit from either DTO,
    /// so a new field must be added here and on the DTOs separately.
    /// </summary>
    public class JobTypeModel
    {
        public string Name { get; set; }
        public string DefaultName { get; set; }
        public bool IsReportingPeriod { get; set; }
        public ScheduleType? ScheduleType { get; set; }
        public int? DaysAfterReportDate { get; set; }
        public Frequency? DefaultReportFrequency { get; set; }
        public int SortOrder { get; set; }
        public bool Inactive { get; set; }
        public string Code { get; set; }
    }
}
