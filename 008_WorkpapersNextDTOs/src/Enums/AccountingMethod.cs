using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
    /// <summary>
    /// Accounting methods with Accrual as the zero default; STSCash has display text.
    /// </summary>
    public enum AccountingMethod
    {
        Accrual = 0,
        Cash = 1,
        [Description("STS Cash")] STSCash = 2
    }
}
