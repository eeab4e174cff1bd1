
/*
 * Smallest account record: an optional three-state flag and free-text notes.
 */
namespace Workpapers.Next.DTOs.Binders
{
    public class BinderAccountRecordLightDto
    {
        public bool? Flag { get; set; }

        public string Notes { get; set; }
    }
}
