/*
 * Holds one conversation message: its author id and User object, content, user or system type,
 * creation time and a Mine flag.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs
{
	public class Message
	{
		public Guid Id { get; set; }
		public Guid ConversationId { get; set; }
		public Guid UserId { get; set; }
		public string Content { get; set; }
		public MessageType Type { get; set; }
		public DateTime CreatedDate { get; set; }
		public bool Mine { get; set; }
		public User User { get; set; }
	}
}
