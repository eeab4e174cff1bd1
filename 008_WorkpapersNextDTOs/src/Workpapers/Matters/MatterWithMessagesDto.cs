/*
 * Full matter view extended with its message list and hyperlink list.
 */
using System.Collections.Generic;
using Workpapers.Next.Core.Extensions;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterWithMessagesDto : MatterDto
	{
		public List<MessageDto> Messages { set; get; }
		public List<HyperlinkDto> Hyperlinks { set; get; }
	}
}
