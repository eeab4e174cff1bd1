/*
 * Describes a workpaper template within a section: its names, reference, commands, flags for firm
 * ownership, activity and strictness, entity type filtering, rollover settings, and the template
 * files behind it.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs
{
	public class WorkpaperTemplate
	{
		public Guid Id { get; set; }
		public Section Section { get; set; }
		public string Name { get; set; }
		public string ShortName { get; set; }
		public string Description { get; set; }
		public string Reference { get; set; }
		public bool AlwaysShow { get; set; }
		public string Commands { get; set; }
		public bool IsFirm { get; set; }
		public bool IsActive { get; set; }
		public bool IsStrict { get; set; }
		public int NoOfReconciliations { get; set; }
		public bool AllowAiAutoInsertSuggestion { get; set; }
		public bool FilterByEntityTypes { get; set; }
		public IEnumerable<EntityType> EntityTypes { get; set; }
		/// <summary>
		/// If never set, this reads as 0, which matches no RollOverOption member.
		/// </summary>
		public RollOverOption RollOverOption { get; set; }
		public long? RolloverCode { get; set; }
		/// <summary>
		/// A long id kept alongside the Guid Id.
		/// </summary>
		public long Int64Id { get; set; }
		/// <summary>
		/// Nullable, so this can be left unknown as well as true or false.
		/// </summary>
		public bool? IsExcluded { get; set; }
		public string DownloadPath { get; set; }
		public IEnumerable<Template> Templates { get; set; }
	}
}
