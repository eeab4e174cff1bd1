/*
 * Represents an amount as a current and a prior-year decimal. It can be built from decimals or
 * from invariant-culture strings, and + adds the two pairs. Through ISimpleOrComplexModel it reads
 * and writes only the current Value as a string.
 */
using System.Globalization;
using Workpapers.Central.Model.Base;

namespace Workpapers.Central.Model.Common
{
    public class Money : ISimpleOrComplexModel
    {
        public Money() { }
    
        /// <summary>
        /// Unparseable or null strings become zero rather than throwing. Parsing uses the invariant
        /// culture, matching ToString.
        /// </summary>
        public Money(string value, string priorYearValue = null)
        {
            Value = ConvertStringToDecimal(value);
            PriorYearValue = ConvertStringToDecimal(priorYearValue);
        }

        public Money(decimal value, decimal priorYearValue = 0M)
        {
            Value = value;
            PriorYearValue = priorYearValue;
        }


        public decimal Value { get; set; }

        public decimal PriorYearValue { get; set; }

        /// <summary>
        /// NumberStyles.Number allows a sign, thousands separators and a decimal point, so
        /// "1,234.50" gives 1234.50, while "$5" or "1e3" fails and yields zero.
        /// </summary>
        private decimal ConvertStringToDecimal(string value)
        {
            decimal d;
            if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
            {
                return decimal.Zero;
            }

            return d;
        }

        /// <summary>
        /// Replaces only Value and leaves PriorYearValue unchanged.
        /// </summary>
        public void SetSimpleValue(string value)
        {
            Value = ConvertStringToDecimal(value);
        }

        /// <summary>
        /// Dereferences both operands, so a null operand throws. It returns a new instance and
        /// leaves both inputs unchanged.
        /// </summary>
        public static Money operator +(Money c1, Money c2)
        {
            return new Money(c1.Value + c2.Value, c1.PriorYearValue + c2.PriorYearValue);
        }

        public string GetSimpleValue()
        {
            return this.ToString();
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
