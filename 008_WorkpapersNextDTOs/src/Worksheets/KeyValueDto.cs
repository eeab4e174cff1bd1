/*
 * Describes one named value on a worksheet: its named range, optional decimal value, type, and
 * optional classification and reconciliation status.
 */
using System;
using System.Text.Json.Serialization;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Workpapers;

namespace Workpapers.Next.DTOs.Worksheets
{
    public class KeyValueDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string NamedRange { get; set; }
        public decimal? Value { get; set; }
        public Guid WorksheetId { get; set; }
        public KeyValueType Type { get; set; }
        public Classification? Classification { get; set; }
        public ReconciliationStatus? Status { get; set; }
    }
}
