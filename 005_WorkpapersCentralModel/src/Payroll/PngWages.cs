/*
 * Holds gross, tax and super totals; IsEmpty needs all three to be zero.
 */
namespace Workpapers.Central.Model.Payroll
{
    public class PngWages : WagesBase
    {
	    /// <summary>
	    /// Uses the calendar month unchanged, so January gives 1 and December 12.
	    /// </summary>
	    public override int FiscalMonth => EndDate.Month;

        public decimal Gross { get; set; }

        public decimal Tax { get; set; }

        public decimal Super { get; set; }

        public override bool IsEmpty()
        {
            return Gross == decimal.Zero && Tax == decimal.Zero && Super == decimal.Zero;
        }
    }
}
