/*
 * Compact matter template view with id, type, title and description, sort order, optional parent,
 * and group and master flags; implementing IMatterText lets it be passed as that interface.
 */
using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Interfaces;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterTemplateLightDto : IMatterText
	{
		/// <summary>
		///     Primary key.
		/// </summary>
		public Guid Id { get; set; }

		public MatterType Type { get; set; }

		public string Title { get; set; }
		public string Description { get; set; }

		public int SortOrder { get; set; }

		public Guid? ParentId { get; set; }

		public bool IsGroup { get; set; }

		public bool IsMaster { get; set; }
	}
}
