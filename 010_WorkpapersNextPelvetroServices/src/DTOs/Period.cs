/*
 * Builds period DTOs from explicit dates or by chaining onto a previous period, treating an end
 * date of DateTime.MinValue as an unset slot.
 */
using System;
using Workpapers.Next.DTOs.Interfaces;

namespace Workpapers.Next.PelvetroServices.DTOs
{
    public class Period : IPeriod
    {
        public int Id { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        internal static Period Create(int id, DateTime startDate, DateTime endDate)
        {
            if (endDate == DateTime.MinValue)
            {
                throw new ArgumentException("Cannot create a period date for default date time");
            }
            return new Period() { Id = id, StartDate = startDate, EndDate = endDate };
        }

        internal static Period Create(int id, IPeriod previousPeriod, DateTime endDate)
        {
            // Returning null here instead of throwing lets callers stop a chain at the first unset
            // end date; a previous period ending 31 March gives a start of 1 April.
            if (endDate == DateTime.MinValue ||  previousPeriod == null)
            {
                return null;
            }
            return new Period()
            {
                Id = id,
                StartDate = previousPeriod.EndDate.AddDays(1),
                EndDate = endDate
            };
        }
    }
}
