/*
 * Models a financial year with up to thirteen consecutive periods, built either from a PeriodDate
 * record or from JSON. The PeriodDate constructor seeds period 1 from the year start. It then
 * appends periods 2 to 13 in order, each starting the day after the previous one ends, until it
 * reaches an end date left as DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Workpapers.Next.Core.Utilities.JsonConverters;
using Workpapers.Next.DTOs.Interfaces;
using Workpapers.Next.PelvetroServices.Model;

namespace Workpapers.Next.PelvetroServices.DTOs
{
    public class Year : IYear
    {
        public int Id { get; set; }

        /// <summary>
        /// Json.NET cannot create the IPeriod interface itself, so each list item goes through the
        /// named converter, which is parameterized with the concrete Period.
        /// </summary>
        [JsonProperty("Periods", ItemConverterType = typeof(ConcreteConverter<IPeriod, Period>))]
        public List<IPeriod> Periods { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public bool IsInYear(DateTime date)
        {
            // Both ends are inclusive, but the comparison includes time of day, so a value later
            // than EndDate's time on that same day falls outside the year.
            return date >= StartDate && date <= EndDate;
        }

        public override string ToString()
        {
            return String.Format("({0}) {1} to {2}", Id, StartDate.ToShortDateString(), EndDate.ToShortDateString());
        }

        public Year()
        {
            
        }

        internal Year(PeriodDate periodDate)
        {
            Id = periodDate.YearNumber;
            StartDate = periodDate.YearStartDate;
            EndDate = periodDate.YearEndDate;
            // Period 1 uses the explicit-dates factory, so an unset first end date throws
            // ArgumentException instead of giving an empty list.
            Periods = new List<IPeriod>()
            {
                Period.Create(1, periodDate.YearStartDate, periodDate.PeriodEndDate1),
            };
            // Each step runs only if the previous one appended, so every slot after the first
            // unset one is ignored.
            var appended = AppendPeriod(Periods, 2, periodDate.PeriodEndDate2);

            if (appended)
            {
                appended = AppendPeriod(Periods, 3, periodDate.PeriodEndDate3);
            }
            if (appended)
            {
                appended = AppendPeriod(Periods, 4, periodDate.PeriodEndDate4);
            }
            if (appended)
            {
                appended = AppendPeriod(Periods, 5, periodDate.PeriodEndDate5);
            }
            if (appended)
            {
                appended = AppendPeriod(Periods, 6, periodDate.PeriodEndDate6);
            }
            if (appended)
            {
                appended = AppendPeriod(Periods, 7, periodDate.PeriodEndDate7);
            }
            if (appended)
            {
                appended = AppendPeriod(Periods, 8, periodDate.PeriodEndDate8);
            }
            if (appended)
            {
                appended = AppendPeriod(Periods, 9, periodDate.PeriodEndDate9);
            }
            if (appended)
            {
                appended = AppendPeriod(Periods, 10, periodDate.PeriodEndDate10);
            }
            if (appended)
            {
                appended = AppendPeriod(Periods, 11, periodDate.PeriodEndDate11);
            }
            if (appended)
            {
                appended = AppendPeriod(Periods, 12, periodDate.PeriodEndDate12);
            }
            if (appended)
            {
                AppendPeriod(Periods, 13, periodDate.PeriodEndDate13);
            }
        }

        /// <summary>
        /// Period 1 is always in the list first, so Last() has an element; for an unset end date
        /// this returns false and leaves the list unchanged.
        /// </summary>
        private bool AppendPeriod(List<IPeriod> periods, int no, DateTime date)
        {
            var period = Period.Create(no, periods.Last(), date);
            if (period == null)
            {
                return false;
            }
            periods.Add(period);
            return true;
        }
    }
}
