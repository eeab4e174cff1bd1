/*
 * Result of creating a journal: its id, link and posting status.
 */
namespace Workpapers.Next.DTOs.Journals;

public class JournalCreateResponseDto
{
    public string JournalId { get; set; }
    public string JournalUrl { get; set; }
    public JournalPostStatus Status { get; set; }
}
