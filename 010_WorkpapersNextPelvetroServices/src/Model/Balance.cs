/*
 * Holds one account's figures for one year: an opening value, thirteen period movements and a
 * year-end adjustment, keyed by code and sub-code so they can be matched to Account rows.
 * ClosingBalance sums every figure, while TrialBalanceQuery reads single period properties by name
 * to total a chosen span.
 */
namespace Workpapers.Next.PelvetroServices.Model
{
    public class Balance
    {
        [System.ComponentModel.Description("Account Code")]
        internal long AccountCode { get; set; }

        [System.ComponentModel.Description("Account SubCode")]
        internal string AccountSubCode { get; set; }
        
        [System.ComponentModel.Description("Year Number")]
        internal double YearNumber { get; set; }
        

        [System.ComponentModel.Description("Opening Value")]
        internal decimal OpeningValue { get; set; }

        /// <summary>
        /// The period properties follow the name pattern PTDValuePeriodN for N from 1 to 13.
        /// TrialBalanceQuery.GetPeriodBalance builds these names as strings, so renaming one
        /// silently drops it from its totals without any error.
        /// </summary>
        [System.ComponentModel.Description("PTD Value Period 1")]
        internal decimal PTDValuePeriod1 { get; set; }

        [System.ComponentModel.Description("PTD Value Period 2")]
        internal decimal PTDValuePeriod2 { get; set; }

        [System.ComponentModel.Description("PTD Value Period 3")]
        internal decimal PTDValuePeriod3 { get; set; }

        [System.ComponentModel.Description("PTD Value Period 4")]
        internal decimal PTDValuePeriod4 { get; set; }

        [System.ComponentModel.Description("PTD Value Period 5")]
        internal decimal PTDValuePeriod5 { get; set; }

        [System.ComponentModel.Description("PTD Value Period 6")]
        internal decimal PTDValuePeriod6 { get; set; }

        [System.ComponentModel.Description("PTD Value Period 7")]
        internal decimal PTDValuePeriod7 { get; set; }

        [System.ComponentModel.Description("PTD Value Period 8")]
        internal decimal PTDValuePeriod8 { get; set; }

        [System.ComponentModel.Description("PTD Value Period 9")]
        internal decimal PTDValuePeriod9 { get; set; }

        [System.ComponentModel.Description("PTD Value Period 10")]
        internal decimal PTDValuePeriod10 { get; set; }

        [System.ComponentModel.Description("PTD Value Period 11")]
        internal decimal PTDValuePeriod11 { get; set; }

        [System.ComponentModel.Description("PTD Value Period 12")]
        internal decimal PTDValuePeriod12 { get; set; }

        [System.ComponentModel.Description("PTD Value Period 13")]
        internal decimal PTDValuePeriod13 { get; set; }

        [System.ComponentModel.Description("Year End Adjustment Value")]
        internal decimal YearEndAdjustmentValue { get; set; }

        /// <summary>
        /// This is the full-year figure: the opening value plus all thirteen periods plus the
        /// adjustment. For example, opening 100, period 1 of 20, period 13 of -5 and adjustment 3,
        /// with the other periods zero, gives 118.
        /// </summary>
        internal decimal ClosingBalance => OpeningValue + PTDValuePeriod1 + PTDValuePeriod2 + PTDValuePeriod3 + PTDValuePeriod4 + PTDValuePeriod5 +
                                                PTDValuePeriod6 + PTDValuePeriod7 + PTDValuePeriod8 + PTDValuePeriod9 + PTDValuePeriod10 +
                                                PTDValuePeriod11 + PTDValuePeriod12 + PTDValuePeriod13 + YearEndAdjustmentValue;

        /// <summary>
        /// Uses the same format as Account.FullAccountCode: a null, empty or whitespace-only
        /// sub-code leaves just the numeric code.
        /// </summary>
        internal string FullAccountCode
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(AccountSubCode))
                {
                    return $"{AccountCode}/{AccountSubCode}";
                }
                return AccountCode.ToString();
            }
        }

        /// <summary>
        /// A blank sub-code still leaves two spaces between the code and the balance.
        /// </summary>
        public override string ToString()
        {
            return $"{AccountCode} {AccountSubCode} {ClosingBalance}";
        }
    }
}
