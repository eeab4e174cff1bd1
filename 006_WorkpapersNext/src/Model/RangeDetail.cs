/*
 * Describes a named range with its value and R1C1 address, derives a sheet name and a decimal from
 * them, and can select the range in Excel.
 */
namespace Workpapers.Next.Model
{
    public class RangeDetail
    {
        public string FullName { get; set; }
        public string ShortName { get; set; }
        public object Value { get; set; }
        public string WorksheetName
        {
            get
            {
                var arr = FullName.Split('!');
                if (arr.Length > 1)
                {
                    return arr[0];
                }
                return string.Empty;
            }
        }
        public decimal ValueDecimal
        {
            get
            {
                if (Value == null)
                {
                    return 0.0M;
                }
                // Parse failures are ignored, so text such as "n/a" yields 0, as a null Value
                // does.
                decimal.TryParse(Value.ToString(), out decimal val);
                return val;
            }
        }
        public object AddressR1C1 { get; set; }

        public void NavigateTo()
        {
            AddinModule.CurrentInstance.ExcelApp.Goto(AddressR1C1);
        }
    }
}
