/*
 * The read form holds UseCustomMatters as a plain bool, while the create model wraps it in
 * SettableValue<bool>.
 */
namespace Workpapers.Next.DTOs.Templates
{
    public class WorkpaperRecordTemplateCustomisationDto
    {
        public bool UseCustomMatters { get; set; }
    }

    public class WorkpaperRecordTemplateCustomisationCreateModel
    {
        public SettableValue<bool>  UseCustomMatters { get; set; }
    }
}
