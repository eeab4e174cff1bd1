/*
 * Holds gross and tax totals for one period; FiscalMonth counts from April, so April gives 1 and
 * March 12, and IsEmpty needs both zero.
 */
namespace Workpapers.Central.Model.Payroll
{
    public class NzWages : WagesBase
    {
        /// <summary>
        /// Calculated from <see cref="WagesBase.EndDate"/>.
        /// </summary>
        public override int FiscalMonth => (EndDate.Month > 3) ? EndDate.Month - 3 : EndDate.Month + 9;

        public decimal Gross { get; set; }

        public decimal Tax { get; set; }

        public override bool IsEmpty()
        {
            return Gross == decimal.Zero && Tax == decimal.Zero;
        }
    }
}
