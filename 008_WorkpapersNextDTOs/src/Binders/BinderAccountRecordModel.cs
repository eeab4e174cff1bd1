/*
 * Incoming account record edits, with an extension that accepts a model only when it carries
 * something.
 */
namespace Workpapers.Next.DTOs.Binders
{
    public class BinderAccountRecordModel
    {
        public bool? Flag { get; set; }

        public string Notes { get; set; }

    }
    public static class BinderAccountRecordModelExtensions
    {
        /// <summary>
        /// Valid when notes are non-empty or a flag is set; Flag = false alone counts as valid,
        /// while empty notes with a null flag do not.
        /// </summary>
        public static bool IsValid(this BinderAccountRecordModel model) {
            return !string.IsNullOrEmpty(model.Notes) || model.Flag.HasValue;
        }
    }
}
