/*
 * Represents a conversation thread: its id, the id of the user who started it, an optional title
 * and its MessageDto messages.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs
{
    public class ConversationDto
    {
        public Guid Id { get; set; }
        public Guid StartedById { get; set; }
        public string? Title { get; set; }
        public IEnumerable<MessageDto> Messages { get; set; }
    }
}
