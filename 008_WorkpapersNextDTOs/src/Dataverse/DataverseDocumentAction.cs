/*
 * Actions on a Dataverse document; Link is the only member and the zero default.
 */
namespace Workpapers.Next.DTOs.Dataverse
{
    public enum DataverseDocumentAction
    {
        Link = 0
    }
}
