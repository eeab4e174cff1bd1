/*
 * Create request for a matter: extends MatterUpdateModel's SettableValue fields with the placement
 * data a new matter needs, such as binder, parent, workpaper record or worksheet, type, group
 * flag, approver requirement and roll-over origin.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterCreateModel : MatterUpdateModel
	{
		public Guid? CreatedByUserId { get; set; }
		public Guid? ParentId { get; set; }

		/// <summary>
		///     Foreign key to the binder
		/// </summary>
		public Guid BinderId { get; set; }
		
		public Guid? WorkpaperRecordId { get; set; }

		public Guid? WorksheetId { get; set; }
		
		public bool IsRolledOver { get; set; }
		public Guid? RollOverOriginalMatterId { get; set; }

		public MatterType Type { get; set; }
		public bool IsGroup { get; set; }
		
		public bool RequiresApproverToResolve { get; set; }
	}
}
