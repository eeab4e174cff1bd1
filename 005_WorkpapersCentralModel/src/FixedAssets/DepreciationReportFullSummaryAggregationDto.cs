/*
 * Holds one asset group's depreciation figures for a report as taxation, accounting and
 * reconciliation sets of the same shape, with optional cost and accumulated-depreciation account
 * ids.
 */
using System;
using System.Text.Json.Serialization;
using Workpapers.Central.Model.Base;

namespace Workpapers.Central.Model.FixedAssets
{
    public class DepreciationReportFullSummaryAggregationDto: IModel
    {
        public ReportAssetGroupDto AssetGroup { get; set; }
        
        public ReportDepreciationRecordSummaryBaseDto Taxation { get; set; }
        public ReportDepreciationRecordSummaryBaseDto Accounting { get; set; }
        public ReportDepreciationRecordSummaryBaseDto Reconciliation { get; set; }
        /// <summary>
        /// Marks the reconciliation set as Taxation (1) or Accounting (2); a default of 0 matches
        /// neither.
        /// </summary>
        public DepreciationType ReconciliationType { get; set; }

        public string ReportLinkUrl { get; set; }

        public Guid? CostAccountId { get; set; } 
        
        public Guid? AccumulatedDepreciationAccountId { get; set; }


    }
}
