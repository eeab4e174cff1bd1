/*
 * Base for the wage records: each subclass derives FiscalMonth from EndDate and tests its own
 * amounts in IsEmpty; StartDate may be null.
 */
using System;
using Workpapers.Central.Model.Base;

namespace Workpapers.Central.Model.Payroll
{
    public abstract class WagesBase : IModel
    {
        public DateTime? StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public abstract int FiscalMonth { get; }

        protected WagesBase()
        {
        }

        public abstract bool IsEmpty();
    }
}
