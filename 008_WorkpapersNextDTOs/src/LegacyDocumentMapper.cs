/*
 * Pairs a Guid Id with a long OldId, linking the two identifier schemes.
 */
using System;

namespace Workpapers.Next.DTOs
{
	public class LegacyDocumentMapper
	{
		public Guid Id { get; set; }
		public long OldId { get; set; }
	}
}
