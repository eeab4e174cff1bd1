/*
 * WorkpaperItemDto describes an item tied to a sheet and range of a workpaper, with author,
 * optional addressee, status and conversation id, plus the loaded workpaper and addressee user. A
 * derived form also carries the conversation itself. WorkpaperItemStatusDto pairs a status with an
 * int value and a description.
 */
using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs
{
    public class WorkpaperItemDto
    {
        public Guid Id { get; set; }
        public Guid WorkpaperId { get; set; }
        public WorkpaperItemType ItemType { get; set; }
        public string SheetId { get; set; }
        public string Range { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public Guid AuthorId { get; set; }
        /// <summary>
        /// Nullable, so an item need not be directed at any user.
        /// </summary>
        public Guid? AttentionOfId { get; set; }
        public WorkpaperItemStatus Status { get; set; }
        /// <summary>
        /// The base type holds only this id; WorkpaperItemWithConversationDto adds the conversation
        /// object.
        /// </summary>
        public Guid ConversationId { get; set; }

        public WorkpaperDto Workpaper { get; set; }
        public UserUltraLightDto AttentionOfUser { get; set; }
    }

    public class WorkpaperItemWithConversationDto : WorkpaperItemDto
    {
        public ConversationDto Conversation { get; set; }
    }

    public class WorkpaperItemStatusDto
    {
        public WorkpaperItemStatus Status { get; set; }
        public int Value { get; set; }
        public string Description { get; set; }
    }
}
