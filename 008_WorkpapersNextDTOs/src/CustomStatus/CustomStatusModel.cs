namespace Workpapers.Next.DTOs.CustomStatus
{
    /// <summary>
    /// Common shape for statuses sent in from a client, without Id or StatusType.
    /// </summary>
    public class CustomStatusModel
    {
        public int SortOrder { get; set; }

        public string Name { get; set; }      // Display name

        public string Icon { get; set; }     // Symbol of some sort?

        public string Colour { get; set; }     // RRGGBB or AARRGGBB hex colour string

        // PM-6198 This gives the clients a code they can actually use in code
        public string Code { get; set; }
    }
}
