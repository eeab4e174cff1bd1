/*
 * The create input adds a named range to the update model's Id and Name.
 */
namespace Workpapers.Next.DTOs.Templates
{
    public class DefaultReconciliationFieldCreateModel : DefaultReconciliationFieldUpdateModel
    {
        public string NamedRange { get; set; }
    }
}
