/*
 * Describes a numbered year made up of periods, with settable start and end dates and a test for
 * whether a date falls inside the year.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Interfaces
{
    public interface IYear
    {
        int Id { get; set; }
        List<IPeriod> Periods { get; set; }
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }

        bool IsInYear(DateTime date);
    }
}
