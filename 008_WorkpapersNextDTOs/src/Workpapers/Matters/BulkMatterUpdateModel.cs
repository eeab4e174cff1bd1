/*
 * Pairs an array of matter Ids with one MatterUpdateModel for a bulk update.
 */
using System;

namespace Workpapers.Next.DTOs.Workpapers.Matters
{
	public class BulkMatterUpdateModel
	{
		public Guid[] Ids { get; set; }
		public MatterUpdateModel Model { get; set; }
	}
}
