/*
 * Tells whether a suggestion came from a rule (0) or from AI (1).
 */
namespace Workpapers.Next.DTOs.AutoInsert
{
	public enum AutoInsertSuggestionSource
	{
		Rule = 0,
		ArtificialIntelligence = 1
	}
}
