/*
 * Extends the update model with IsMaster, so only the create model carries that flag.
 */
namespace Workpapers.Next.DTOs.Templates.Automation
{
    public class BinderTypeRecordTemplateSetCreateModel : BinderTypeRecordTemplateSetUpdateModel
    {
        public bool IsMaster { get; set; }
    }
}
