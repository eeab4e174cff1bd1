/*
 * Represents a versioned document record with long identifiers for its firm, product and section,
 * plus an optional rollover code.
 */
namespace Workpapers.Next.DTOs
{
	public class LegacyDocument
	{
		public long Id { get; set; }
		public int Version { get; set; }
		public int DocumentType { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public bool IsCurrentVersion { get; set; }
		public bool IsActive { get; set; }

		public long FirmId { get; set; }
		public long ProductId { get; set; }
		public long SectionId { get; set; }

		/// <summary>
		/// Declared virtual, so a derived type may override it; SectionId holds the section's key
		/// separately from this object.
		/// </summary>
		public virtual LegacySection Section { get; set; }

		public long? RolloverCodeId { get; set; }
	}
}
