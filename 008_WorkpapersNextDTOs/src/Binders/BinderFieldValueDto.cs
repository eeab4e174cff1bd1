/*
 * Pairs a stored string value with the full field definition it belongs to.
 */
namespace Workpapers.Next.DTOs.Binders
{
    public class BinderFieldValueDto
    {
        public string Value { get; set; }

        public BinderFieldDto BinderField { get; set; }
    }
}
