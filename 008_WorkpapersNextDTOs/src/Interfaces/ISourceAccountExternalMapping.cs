/*
 * Account number and name paired with a source account system id.
 */
namespace Workpapers.Next.DTOs.Interfaces
{
    public interface ISourceAccountExternalMapping
    {
        string SourceAccountSystemId { get; }
        string AccountNo { get; }
        string AccountName { get; }
    }
}
