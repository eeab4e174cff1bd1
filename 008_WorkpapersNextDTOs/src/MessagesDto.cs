/*
 * MessageDto is the read shape of a message in a conversation, with author, edit state and
 * hyperlinks. MessageModel is the smaller input shape: conversation, optional author, content,
 * type and the hyperlinks to create.
 */
using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Users;
using Workpapers.Next.DTOs.Workpapers;

namespace Workpapers.Next.DTOs
{
    public class MessageDto
    {
        public Guid Id { get; set; }
        public Guid ConversationId { get; set; }
        /// <summary>
        /// Nullable, so a message can exist with no user id; User may be absent too.
        /// </summary>
        public Guid? UserId { get; set; }
        public string? Content { get; set; }
        public MessageType Type { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool Mine { get; set; }
        public bool Edited { get; set; }
        public DateTime? EditedDate { get; set; }

        public UserUltraLightDto? User { get; set; }
        /// <summary>
        /// The null! initialiser only silences the nullable warning. The array stays null until it
        /// is assigned, so a builder must set it.
        /// </summary>
        public HyperlinkDto[] Hyperlinks { get; set; } = null!;
    }

    public class MessageModel
    {
        public Guid ConversationId { get; set; }
        public Guid? UserId { get; set; }
        public string? Content { get; set; }
        public MessageType Type { get; set; }
        public HyperlinkCreateModel[] Hyperlinks { get; set; } = null!;
    }
}
