/*
 * Matter update request with every field wrapped in SettableValue; Resolved and RollOver wrap
 * non-nullable bools, Checked, StatusId and AssignedToUserId wrap nullable types, and Hyperlinks
 * wraps a list of create models.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class MatterUpdateModel
	{
		public SettableValue<string> Title { get; set; }
		public SettableValue<string> Description { get; set; }
		public SettableValue<Guid?> StatusId { get; set; }
		public SettableValue<Guid?> AssignedToUserId { get; set; }
		public SettableValue<bool?> Checked { get; set; }
		public SettableValue<bool> Resolved { get; set; }
		public SettableValue<bool> RollOver { get; set; }
		public SettableValue<string> Range { get; set; }
		public SettableValue<List<HyperlinkCreateModel>> Hyperlinks { get; set; }
	}
}
