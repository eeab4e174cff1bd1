/*
 * Pairs an account's SortId with a suggested workpaper template and a score, and records whether a
 * rule or AI produced the suggestion.
 */
using System;

namespace Workpapers.Next.DTOs.AutoInsert
{
	public class AutoInsertSuggestion
	{
		public AutoInsertSuggestionSource SuggestionSource { get; set; }
		public string SortId { get; set; }
		public Guid WorkpaperTemplateId { get; set; }
		public float Score { get; set; }
	}
}
