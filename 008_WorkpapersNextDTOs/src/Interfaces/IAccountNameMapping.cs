/*
 * Read-only account number and name pair, both held as strings.
 */
namespace Workpapers.Next.DTOs.Interfaces
{
    public interface IAccountNameMapping
    {
        string AccountNo { get; }
        string AccountName { get; }
    }
}
