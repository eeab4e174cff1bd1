/*
 * Summarises one quarter under a short and a full label, with new and total users, new and total
 * firms, workpapers inserted and starters downloaded.
 */
namespace Workpapers.Next.DTOs.Stats
{
    public class QuarterlySummaryStat
    {
        public string QuarterShortName { get; set; }
        public string Quarter { get; set; }
        public int NewUsers { get; set; }
        public int TotalUsers { get; set; }
        public int NewFirms { get; set; }
        public int TotalFirms { get; set; }
        public int WorkpapersInserted { get; set; }
        public int StartersDownloaded { get; set; }
    }
}
