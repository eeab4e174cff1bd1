/*
 * Describes an item raised on a workpaper sheet range, with its type, status, author, addressee
 * and the conversation about it.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs
{
	public class WorkpaperItem
	{
		public Guid Id { get; set; }
		public Guid WorkpaperId { get; set; }
		public WorkpaperItemType ItemType { get; set; }    //Item type
		public string SheetId { get; set; }
		public string Range { get; set; }                  // Range location
		public string Title { get; set; }
		public string Description { get; set; }
		public Guid AuthorId { get; set; }
		/// <summary>
		/// Nullable, so an item may have no addressee; AttentionOfUser holds the matching user
		/// object.
		/// </summary>
		public Guid? AttentionOfId { get; set; }
		public WorkpaperItemStatus Status { get; set; }
		public Conversation Conversation { get; set; }
		public Guid ConversationId { get; set; }
		public Workpaper Workpaper { get; set; }
		public User AttentionOfUser { get; set; }
	}
}
