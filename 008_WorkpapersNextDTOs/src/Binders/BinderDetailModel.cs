/*
 * Input counterpart of BinderDetailDto, with the same fields each wrapped in SettableValue.
 */
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderDetailModel
    {
        public SettableValue<string> Software { get; set; }
        public SettableValue<string> SoftwareUserName { get; set; }
        public SettableValue<string> SoftwarePassword { get; set; }
        public SettableValue<string> SoftwareVersion { get; set; }
        /// <summary>
        /// TaxYear is wrapped as int here, but BinderDetailDto.TaxYear is int?, so this model
        /// cannot carry a null tax year inside the wrapper.
        /// </summary>
        public SettableValue<int> TaxYear { get; set; }
        public SettableValue<bool?> BaseRateEntity { get; set; }
        public SettableValue<bool?> SmallBusinessEntity { get; set; }
        public SettableValue<bool> UseLeadSchedules { get; set; }
        public SettableValue<BasFrequency?> Frequency { get; set; }
        public SettableValue<AccountingMethod?> AccountingMethod { get; set; }
        public SettableValue<DepreciationMethod?> DepreciationMethod { get; set; }
        public SettableValue<decimal?> Tolerance { get; set; }
        public SettableValue<SwingingBehaviour> SwingingBehaviour { get; set; }
    }
}
