/*
 * Identifies a header match by up to three optional account ids. It can build one from a
 * HeaderMatchDto, compare two matches by any shared id, or create a match to a master account.
 */
using System;
using System.Text.Json.Serialization;
using Workpapers.Next.Core.Utilities;

namespace Workpapers.Next.DTOs.Workpapers
{
    public class HeaderMatchModel
    {
        // MasterAccountId and SourceAccountId are the secondary identifying keys
        // Most of the time one of them will be null
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? MasterAccountId { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Guid? SourceAccountId { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Guid? StandardAccountId { get; set; }

        public HeaderMatchModel()
        {
        }

        /// <summary>
        /// Ids come from the nested objects, so a dto with MasterAccountId set but MasterAccount
        /// null yields a null MasterAccountId. A null dto throws NullReferenceException.
        /// </summary>
        public HeaderMatchModel(HeaderMatchDto dto)
        {
            MasterAccountId = dto.MasterAccount?.Id;
            SourceAccountId = dto.SourceAccount?.Id;
            StandardAccountId = dto.StandardAccount?.Id;
        }

        /// <summary>
        /// True when any id that is set here is equal in model. For example, {Master 5} against
        /// {Master 5, Source X} is true, while two models with every id null are false. A null
        /// model throws. This is an overload, not an override, so default-equality collections do
        /// not use it.
        /// </summary>
        public bool Equals(HeaderMatchModel model)
        {
            return (MasterAccountId.HasValue && MasterAccountId == model.MasterAccountId) ||
                   (SourceAccountId.HasValue && SourceAccountId == model.SourceAccountId) ||
                   (StandardAccountId.HasValue && StandardAccountId == model.StandardAccountId);
        }

        public static HeaderMatchModel MatchToMasterAccount(int masterAccountId)
        {
            // The Guard.AgainstZeroOrNegative call runs first, and the model is built only if it
            // returns; the result has just MasterAccountId set.
            Guard.AgainstZeroOrNegative(() => masterAccountId);

            return new()
            {
                MasterAccountId = masterAccountId
            };
        }
    }
}
