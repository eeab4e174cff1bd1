/*
 * Holds gross and tax totals; FiscalMonth counts periods that run from the 6th to the 5th,
 * starting on 6 April.
 */
using System;

namespace Workpapers.Central.Model.Payroll
{
    public class UkWages : WagesBase
    {
	    public override int FiscalMonth
		{ 
			get
			{
				// For example, 5 May gives 1 and 6 May gives 2.
				if (EndDate > new DateTime(EndDate.Year, 4, 5))
					return (EndDate.Day > 5) ? EndDate.Month - 3 : EndDate.Month - 4;

				// For example, 5 January gives 9 and 10 March gives 12.
				return (EndDate.Month >= 4) ? EndDate.Month + 8 : ((EndDate.Day > 5) ? EndDate.Month + 9 : EndDate.Month + 8);
			}
		}

        public decimal Gross { get; set; }

        public decimal Tax { get; set; }

        public override bool IsEmpty()
        {
            return Gross == decimal.Zero && Tax == decimal.Zero;
        }
    }
}
