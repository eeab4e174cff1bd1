/*
 * Full matter view: adds to MatterLightDto the linked workpaper record and worksheet, a nullable
 * checked state, the assigned user, the conversation id and chat flag, and the roll-over fields.
 */
using System;
using Workpapers.Next.DTOs.Users;
using Workpapers.Next.DTOs.WorkpaperRecords;
using Workpapers.Next.DTOs.Worksheets;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterDto : MatterLightDto
	{
		public WorkpaperRecordLightDto WorkpaperRecord { get; set; }
		public WorksheetLightDto Worksheet { get; set; }

		public bool? Checked { get; set; }

		public UserUltraLightDto AssignedToUser { get; set; }

		public Guid ConversationId { get; set; }
		public bool HasChat { get; set; }
		
		public bool RollOver { get; set; }
		public bool IsRolledOver { get; set; }
		public Guid? RollOverOriginalMatterId { get; set; }
	}
}
