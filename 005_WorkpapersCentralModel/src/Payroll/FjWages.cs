/*
 * Holds gross, tax and super totals; FiscalMonth counts from August, so August (8) gives 1 and
 * July (7) gives 12, and IsEmpty needs all three zero.
 */
namespace Workpapers.Central.Model.Payroll
{
    public class FjWages : WagesBase
    {
        public decimal Gross { get; set; }

        public decimal Tax { get; set; }
        public decimal Super { get; set; }

        public override bool IsEmpty()
        {
            return Gross == decimal.Zero && Tax == decimal.Zero && Super == decimal.Zero;
        }

        /// <summary>
        /// Calculated from <see cref="WagesBase.EndDate"/>.
        /// </summary>
        public override int FiscalMonth => (EndDate.Month > 7) ? EndDate.Month - 7 : EndDate.Month + 5;
    }
}
