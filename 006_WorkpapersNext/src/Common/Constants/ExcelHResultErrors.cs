/*
 * Excel COM HRESULT codes stored as signed ints: values above 0x7FFFFFFF, such as 0x800A03EC, wrap
 * to negative numbers.
 */
namespace Workpapers.Next.Common.Constants
{
    public class ExcelHResultErrors
    {
        public const int ExcelClosing = -2146777998; //`0x800AC472`

        public const int ExcelItemNotFound = -2146827284; //0x800A03EC

        public const int ExcelBadIndex = -2147352565; //0x8002000B

        public const int ExcelAccessedFromAnotherThread = -2147221080; // 800401A8
    }
}
