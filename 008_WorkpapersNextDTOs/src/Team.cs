/*
 * Names a team, optionally linked to an office by both id and object.
 */
using System;

namespace Workpapers.Next.DTOs
{
	public class Team
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public Guid? OfficeId { get; set; }
		public Office Office { get; set; }
	}
}
