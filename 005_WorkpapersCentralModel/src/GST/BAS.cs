/*
 * Holds the figures for one BAS period, keyed by form label. LabelW5 sums W2 to W4, Label4 repeats
 * W5, and FiscalMonth numbers EndDate's month counting from July.
 */
using System;
using Workpapers.Central.Model.Base;
using Workpapers.Central.Model.Common;

namespace Workpapers.Central.Model.GST
{
    public class BAS : IModel
    {
        public DateTime? StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Maps the calendar month of EndDate to its place in a July–June year: July (7) gives 1,
        /// December gives 6, January gives 7 and June gives 12. StartDate plays no part.
        /// </summary>
        public int FiscalMonth {
            get {
                if (this.EndDate.Month <= 6)
                    return this.EndDate.Month + 6;
                else return this.EndDate.Month - 6;
            }
        }

        public AccountingBasis? AccountingBasis { get; set; }

        public decimal LabelG1 { get; set; }
        public bool? DoesG1IncludeGST { get; set; }
        public decimal LabelG2 { get; set; }
        public decimal LabelG3 { get; set; }

        public decimal LabelG10 { get; set; }
        public decimal LabelG11 { get; set; }


        public decimal LabelW1 { get; set; }
        public decimal LabelW2 { get; set; }
        public decimal LabelW3 { get; set; }
        public decimal LabelW4 { get; set; }

        /// <summary>
        /// This is read-only, so change it through W2, W3 or W4; for example 100 + 20 + 5 gives
        /// 125, which Label4 also returns.
        /// </summary>
        public decimal LabelW5 {
            get {
                return this.LabelW2 + this.LabelW3 + this.LabelW4;
            }
        }



        public decimal Label1A { get; set; }
        
        public decimal Label4 { get {
                return this.LabelW5;
            } }

        public decimal Label5A { get; set; }

        public decimal Label7 { get; set; }

        public decimal Label1B { get; set; }
        public decimal Label5B { get; set; }
    }

    public enum AccountingBasis
    {
        Cash = 0,
        Accrual,
    }

    
}
