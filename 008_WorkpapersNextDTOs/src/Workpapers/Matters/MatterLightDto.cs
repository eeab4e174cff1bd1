/*
 * Compact matter view carrying identity, placement under a binder, workpaper record or worksheet,
 * type, text, status, resolution flags, sort order, parent links, range, and creation and edit
 * audit data.
 */
using System;
using Workpapers.Next.DTOs.CustomStatus;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterLightDto
	{
		/// <summary>
		///     Primary key.
		/// </summary>
		public Guid Id { get; set; }

		/// <summary>
		///     Foreign key to the binder
		/// </summary>
		public Guid BinderId { get; set; }
		
		public Guid? WorkpaperRecordId { get; set; }

		public Guid? WorksheetId { get; set; }

		public MatterType Type { get; set; }

		public bool IsGroup { get; set; }

		public string Title { get; set; }
		public string Description { get; set; }

		public MatterStatusDto Status { get; set; }

		public bool Resolved { get; set; }
		public bool RequiresApproverToResolve { get; set; }

		public int SortOrder { get; set; }

		public Guid? ParentId { get; set; }
		/// <summary>
		/// ParentId holds only an id, while RootParent carries a MatterParentDto with its own id,
		/// name and parent type.
		/// </summary>
		public MatterParentDto RootParent { get; set; }

		public string Range { get; set; }

		public UserUltraLightDto ResolvedByUser { get; set; }
		
		public UserUltraLightDto CreatedByUser { get; set; }
		public DateTime CreatedDate { get; set; }

		public bool Edited { get; set; }
		/// <summary>
		/// Nullable, unlike CreatedDate, so a matter with no edited-content date carries null here.
		/// </summary>
		public DateTime? EditedContentDate { get; set; }
		
	}
}
