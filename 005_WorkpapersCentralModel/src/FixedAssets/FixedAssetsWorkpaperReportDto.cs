/*
 * Collects the per-asset-group summaries into one report, with depreciation and gain-on-sale
 * account ids held once at report level.
 */
using System;
using System.Collections.Generic;
using Workpapers.Central.Model.Base;

namespace Workpapers.Central.Model.FixedAssets
{
    public class FixedAssetsWorkpaperReportDto : IModel
    {
        public List<DepreciationReportFullSummaryAggregationDto> AssetGroups { get; set; }

        public Guid? DepreciationAccountId { get; set; }

        public Guid? GainOnSaleAccountId { get; set; }
    }
}
