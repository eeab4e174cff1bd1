/*
 * Read view of binder details: accounting software login and version, tax year, entity flags, BAS
 * frequency, accounting and depreciation methods, tolerance and swinging behaviour.
 */
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderDetailDto
    {
        public string Software { get; set; }
        public string SoftwareUserName { get; set; }
        public string SoftwarePassword { get; set; }
        public string SoftwareVersion { get; set; }
        public int? TaxYear { get; set; }
        public bool? BaseRateEntity { get; set; }
        public bool? SmallBusinessEntity { get; set; }
        /// <summary>
        /// UseLeadSchedules and SwingingBehaviour are non-nullable, so they always hold a value,
        /// unlike the nullable flags and enums around them.
        /// </summary>
        public bool UseLeadSchedules { get; set; }
        public BasFrequency? Frequency { get; set; }
        public AccountingMethod? AccountingMethod { get; set; }
        public DepreciationMethod? DepreciationMethod { get; set; }
        public decimal? Tolerance { get; set; }
        public SwingingBehaviour SwingingBehaviour { get; set; }
    }
}
