/*
 * Three worksheet shapes of growing detail. The ultra-light form holds identity and the deleted,
 * initialised and lock flags. The light form adds matter counts, key values, prefixes, reference,
 * rollover, hyperlink, taxonomy and template data, and WorksheetDto adds hyperlinks and commands.
 * JSON hides the raw KeyValueList and prefix string and exposes lists computed from them on each
 * read.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Linq;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Templates;
using Workpapers.Next.DTOs.Workpapers;

namespace Workpapers.Next.DTOs.Worksheets
{
    public class WorksheetUltraLightDto
    {
        public Guid Id { get; set; }
        public string SheetName { get; set; }
        public Guid BinderId { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsInitialised { get; set; }
        public bool IsHardLocked { get; set; }
        public Guid? WorkpaperRecordTemplateId { get; set; }
    }

    public class WorksheetLightDto : WorksheetUltraLightDto
    {
        public bool SubsequentChangeError { get; set; }
        public MatterCountDto InternalNotesCount { get; set; }
        public MatterCountDto ClientQueriesCount { get; set; }
        public MatterCountDto ChecklistItemsCount { get; set; }
        [JsonIgnore]
        public List<KeyValueDto> KeyValueList { get; set; }
        /// <summary>
        /// Each read filters KeyValueList into a new list. If KeyValueList is null, Where throws
        /// ArgumentNullException, and this happens during serialisation too.
        /// </summary>
        public List<KeyValueDto> ReconciliationFields { get => KeyValueList.Where(k => k.Type == KeyValueType.ReconciliationField).ToList(); }
        /// <summary>
        /// The complement of ReconciliationFields, so each key value lands in exactly one of the
        /// two lists.
        /// </summary>
        public List<KeyValueDto> KeyValues { get => KeyValueList.Where(k => k.Type != KeyValueType.ReconciliationField).ToList(); }

        [JsonIgnore]
        public string? KeyValuePrefixesString { get; set; }

        /// <summary>
        /// Splits only on comma-space and drops empty pieces: "A, B, , C" gives [A, B, C], while
        /// "A,B" stays one item. A null string yields an empty list.
        /// </summary>
        public List<string> KeyValuePrefixes => KeyValuePrefixesString?.Split(new [] { ", " }, StringSplitOptions.RemoveEmptyEntries).ToList() ?? new List<string>();

        public string Reference { get; set; }
        public bool IsRolledOver { get; set; }
        /// <summary>
        /// Nullable string, so a worksheet that was not rolled over can carry no original id.
        /// </summary>
        public string? RollOverOriginalWorksheetId { get; set; }

        // File-link features
        public int HyperlinkCount { get; set; }
        public string? DocumentFileExtension { get; set; }
        public HyperlinkFileType? HyperlinkFileType { get; set; }
        public bool HasExternalHyperlink { get; set; }

        // Friction maps
        public string? FrictionMapTaxonomyId { get; set; }

        // Template IsSystemTemplate Flag
        public bool? WorkpaperRecordTemplateIsSystemTemplate { get; set; }
    }

    public class WorksheetDto : WorksheetLightDto
    {
        public List<HyperlinkDto> Hyperlinks { get; set; }
        public List<CommandDto> Commands { get; set; }
    }
}
