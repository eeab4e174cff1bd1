/*
 * Describes a numbered period by its start and end dates.
 */
using System;

namespace Workpapers.Next.DTOs.Interfaces
{
	public interface IPeriod
	{
		int Id { get; }
		DateTime StartDate { get; }
		DateTime EndDate { get; }
	}
}
