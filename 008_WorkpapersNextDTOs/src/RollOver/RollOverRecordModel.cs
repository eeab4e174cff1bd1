/*
 * Describes one workpaper record carried over in a roll-over, with its index row, title, notes,
 * flag, risk priority, tolerance and binder section. It links optionally to a source account and a
 * record template, and nests its hyperlinks and matters as lists of RollOverHyperlinkModel and
 * RollOverMatterModel.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.RollOver
{
    public class RollOverRecordModel
    {
        public string IndexRowId { get; set; }

        public Guid? WorkpaperRecordId { get; set; }

        public string Title { get; set; }

        public string Notes { get; set; }

        public bool? Flag { get; set; }

        public RiskPriority RiskPriority { get; set; }

        public decimal? Tolerance { get; set; }

        public string BinderSectionCode { get; set; }

        public Guid? SourceAccountId { get; set; }

        public string SourceAccountSystemId { get; set; }

        public Guid? WorkpaperRecordTemplateId { get; set; }

        public List<RollOverHyperlinkModel> RollOverHyperlinks { get; set; }

        public List<RollOverMatterModel> RollOverMatters { get; set; }
    }
}
