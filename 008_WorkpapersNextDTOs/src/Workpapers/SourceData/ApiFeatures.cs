/*
 * Describes what an API supports. ApiFeatures fixes conservative defaults, and a subclass supplies
 * ApiType and overrides only the flags that differ. ApiFeaturesUnimplemented takes its ApiType in
 * the constructor, reports Implemented as false and otherwise keeps every default.
 */
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    public class ApiScope
    {
        public string Name { get; set; }
        public string Scope { get; set; }
    }

    public abstract class ApiFeatures
    {
        public abstract ApiType ApiType { get; }
        /// <summary>
        /// false when the API does not return the entire chart of accounts from the connection, just the accounts that have a balance in the connection.
        /// </summary>
        public virtual bool ImportFullChart => true;
        public virtual bool CanExportJournals => false;
        public virtual bool CanImportLedger => false;
        public virtual bool UserLevelApi => false;
        public virtual bool RequiresFileAdd => false;
        public virtual bool RequiresFilePassword => false;
        public virtual bool RequiresChartType => false;
        public virtual bool HasDivisions => false;
        /// <summary>
        /// Defaults to annual, monthly and quarterly. The initialiser runs per instance, so each
        /// object gets its own array, but callers can still change its elements.
        /// </summary>
        public virtual ImportFrequency[] SupportedFrequencies { get; } = new[] {ImportFrequency.Annual, ImportFrequency.Monthly, ImportFrequency.Quarterly};
        /// <summary>
        /// Empty by default and created per instance, so adding scopes to one object does not
        /// affect another.
        /// </summary>
        public virtual List<ApiScope> AdditionalScopes { get; } = new List<ApiScope>();
        public virtual bool Implemented => true;
    }

    public class ApiFeaturesUnimplemented : ApiFeatures
    {
        /// <summary>
        /// A get-only auto-property overriding the abstract member, so its value can be set only in
        /// the constructor.
        /// </summary>
        public override ApiType ApiType { get; }
        public override bool Implemented => false;

        public ApiFeaturesUnimplemented(ApiType apiType)
        {
            ApiType = apiType;
        }
    }
}
