/*
 * Identifies a parent item by Id, a display Name and its MatterParentType.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterParentDto
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public MatterParentType Type { get; set; }
	}
}
