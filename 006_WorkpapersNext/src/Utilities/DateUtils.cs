/*
 * Date helpers for a financial year running 1 July to 30 June. They compute the previous financial
 * year's bounds from a date, and read a workbook's period dates from the PeriodEndDate and
 * PeriodStartDate names. The worksheet overloads resolve the parent workbook, delegate to the
 * workbook overloads, then release that COM reference. The workbook overloads fall back to the
 * financial year before today when the value is missing or unreadable.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;

namespace Workpapers.Next.Utilities
{
    public static class DateUtils
    {
        //return a previous financial year end date
        public static DateTime PreviousFinancialYearEnd(this DateTime date)
        {
            // A date in months 7 to 12 of year Y gives 30 June of Y; months 1 to 6 give 30 June of
            // Y-1.
            var year = date.Month >= 7 ? date.Year : date.Year - 1;
            return new DateTime(year, 6, 30);
        }

        //return a previous financial year start date
        public static DateTime PreviousFinancialYearStart(this DateTime date)
        {
            var year = date.Month >= 7 ? date.Year : date.Year - 1;
            // Takes the same year as PreviousFinancialYearEnd minus one, so start and end bound
            // the same twelve months: month 8 of Y gives 1 July of Y-1.
            return new DateTime(year - 1, 7, 1);
        }

        public static DateTime GetWorksheetEndDate(this Worksheet worksheet)
        {
            var wb = worksheet.Parent as Workbook;
            try
            {
                return GetWorkbookEndDate(wb);
            }
            finally
            {
                ComHelper.ReleaseCom(ref wb);
            }
        }

        public static DateTime GetWorkbookEndDate(this Workbook workbook)
        {
            try
            {
                var periodEndDate = workbook.GetRangeValueObject("PeriodEndDate");
                if (periodEndDate != null)
                {
                    // The value is cast to double and read as an OLE Automation date; a
                    // non-numeric value throws here and is swallowed by the catch, which leads to
                    // the fallback.
                    var endDate = DateTime.FromOADate((double)periodEndDate);
                    if (endDate != DateTime.MinValue) return endDate;
                }
            }
            catch { }
            
            return DateTime.Today.PreviousFinancialYearEnd();
        }

        public static DateTime GetWorksheetStartDate(this Worksheet worksheet)
        {
            var wb = worksheet.Parent as Workbook;
            try
            {
                return GetWorkbookStartDate(wb);
            }
            finally
            {
                ComHelper.ReleaseCom(ref wb);
            }
        }

        public static DateTime GetWorkbookStartDate(this Workbook workbook)
        {
            try
            {
                var periodStartDate = workbook.GetRangeValueObject("PeriodStartDate");
                if (periodStartDate != null)
                {
                    var startDate = DateTime.FromOADate((double)periodStartDate);
                    if (startDate != DateTime.MinValue) return startDate;
                }
            }
            catch { }
            
            return DateTime.Today.PreviousFinancialYearStart();
        }
    }
}
