/*
 * Holds gross, tax and super totals for one period; FiscalMonth counts from July, so July gives 1
 * and June 12, and IsEmpty holds only when all three are zero.
 */
namespace Workpapers.Central.Model.Payroll
{
    public class AuWages : WagesBase
    {
	    /// <summary>
	    /// Calculated from <see cref="WagesBase.EndDate"/>.
	    /// </summary>
        public override int FiscalMonth => (EndDate.Month > 6) ? EndDate.Month - 6 : EndDate.Month + 6; 

        public decimal Gross { get; set; }

        public decimal Tax { get; set; }

        public decimal Super { get; set; }

        public override bool IsEmpty()
        {
            return Gross == decimal.Zero && Tax == decimal.Zero && Super == decimal.Zero;
        }
    }
}
