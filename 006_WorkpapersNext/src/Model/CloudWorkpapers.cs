/*
 * Two plain data holders: a link's URL and text, and per-sheet item counts split into unresolved,
 * resolved and total.
 */
using Newtonsoft.Json;

namespace Workpapers.Next.Model
{
    internal class SmartLink
    {
        public string Url { get; set; }
        public string Text { get; set; }
    }
    
    public class WorkpaperItemCount
    {
        public string SheetId { get; set; }
        public int Unresolved { get; set; }
        public int Resolved { get; set; }
        public int Total { get; set; }
    }
}
