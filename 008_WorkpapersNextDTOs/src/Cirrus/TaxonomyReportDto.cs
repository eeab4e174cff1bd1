/*
 * Taxonomy report for one file and period, given as start and end dates, with its rows.
 */
using System;
using Workpapers.Next.DTOs.Workpapers.Tax;

namespace Workpapers.Next.DTOs.Cirrus
{
    public class TaxonomyReportDto
    {
        public Guid FileId { get; set; }

        //Optional, may not exist prior to 2015
        public Guid DatasetId { get; set; }

        public DateTime EndDate { get; set; }

        public DateTime StartDate { get; set; }

        public TaxonomyReportRowDto[] Rows { get; set; }
    }
}
