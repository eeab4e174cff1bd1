/*
 * Pairs a list of record ids with one partial update model to apply to each of those records.
 */
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.WorkpaperRecords;
using System;
using System.ComponentModel.DataAnnotations;

namespace Workpapers.Next.DTOs.WorkpaperRecords
{
    public class BulkRecordUpdateModel
    {
        public Guid[] Ids { get; set; }
        public WorkpaperRecordUpdateModel Model { get; set; }
    }
}
