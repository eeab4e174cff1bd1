/*
 * Input for starting a conversation: the starter's id and an optional title.
 */
using System;

namespace Workpapers.Next.DTOs.Workpapers
{
    public class ConversationModel
    {
        public Guid StartedById { get; set; }
        public string? Title { get; set; }
    }
}
