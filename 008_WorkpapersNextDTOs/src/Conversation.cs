/*
 * Groups a titled thread of messages under a firm and the user who started it, keyed by a Guid Id.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs
{
	public class Conversation
	{
		public Guid Id { get; set; }
		public Guid FirmId { get; set; }
		public Guid StartedById { get; set; }
		public string Title { get; set; }
		public IEnumerable<Message> Messages { get; set; }
	}
}
