/*
 * Holds one financial year's number, its start and end dates, and the end date of each of up to
 * thirteen periods. ToString shows the year number with its date span.
 */
using System;

namespace Workpapers.Next.PelvetroServices.Model
{
    public class PeriodDate
    {
        [System.ComponentModel.Description("Year Number")]
        internal int YearNumber { get; set; }
         
        [System.ComponentModel.Description("Year Start Date")]
        internal DateTime YearStartDate { get; set; }

        [System.ComponentModel.Description("Year End Date")]
        internal DateTime YearEndDate { get; set; }

        /// <summary>
        /// The thirteen slots are numbered like the PTDValuePeriodN figures in Balance. Any slot
        /// that is never assigned keeps the default DateTime value, so a year with fewer periods
        /// has trailing slots at that minimum date.
        /// </summary>
        [System.ComponentModel.Description("Period End Date 1")]
        internal DateTime PeriodEndDate1 { get; set; }

        [System.ComponentModel.Description("Period End Date 2")]
        internal DateTime PeriodEndDate2 { get; set; }

        [System.ComponentModel.Description("Period End Date 3")]
        internal DateTime PeriodEndDate3 { get; set; }

        [System.ComponentModel.Description("Period End Date 4")]
        internal DateTime PeriodEndDate4 { get; set; }

        [System.ComponentModel.Description("Period End Date 5")]
        internal DateTime PeriodEndDate5 { get; set; }

        [System.ComponentModel.Description("Period End Date 6")]
        internal DateTime PeriodEndDate6 { get; set; }

        [System.ComponentModel.Description("Period End Date 7")]
        internal DateTime PeriodEndDate7 { get; set; }

        [System.ComponentModel.Description("Period End Date 8")]
        internal DateTime PeriodEndDate8 { get; set; }

        [System.ComponentModel.Description("Period End Date 9")]
        internal DateTime PeriodEndDate9 { get; set; }

        [System.ComponentModel.Description("Period End Date 10")]
        internal DateTime PeriodEndDate10 { get; set; }

        [System.ComponentModel.Description("Period End Date 11")]
        internal DateTime PeriodEndDate11 { get; set; }

        [System.ComponentModel.Description("Period End Date 12")]
        internal DateTime PeriodEndDate12 { get; set; }

        [System.ComponentModel.Description("Period End Date 13")]
        internal DateTime PeriodEndDate13 { get; set; }

        /// <summary>
        /// ToShortDateString follows the current culture, so the text depends on the machine's
        /// locale. For example, year 3 prints as "(3)" followed by its start and end dates in local
        /// short format, joined by "to".
        /// </summary>
        public override string ToString()
        {
            return $"({YearNumber}) {YearStartDate.ToShortDateString()} to {YearEndDate.ToShortDateString()}";
        }

    }
}
