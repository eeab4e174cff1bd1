/*
 * Holds gross pay, tax and super totals for a period ending at EndDate, with the same July-first
 * FiscalMonth numbering as BAS.
 */
using System;
using Workpapers.Central.Model.Base;

namespace Workpapers.Central.Model.Payroll
{
    public class Wages : IModel
    {
        public DateTime? StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int FiscalMonth {
            get {
                if (this.EndDate.Month <= 6)
                    return this.EndDate.Month + 6;
                else return this.EndDate.Month - 6;
            }
        }
        
        public decimal Gross { get; set; }
        public decimal Tax { get; set; }
        public decimal Super { get; set; }

        /// <summary>
        /// Returns true only when all three amounts are exactly zero, so a negative figure counts
        /// as non-empty.
        /// </summary>
        public bool IsEmpty()
        {
            return Gross == decimal.Zero && Tax == decimal.Zero && Super == decimal.Zero;
        }
    }
}
