/*
 * Describes one workpaper: its client, entity type, period dates, status, file path, role
 * assignments, partner, manager and preparer names, and extra details.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs
{
	public class Workpaper
	{
		/// <summary>
		/// WorkpaperId
		/// </summary>
		public Guid Id { get; set; }
		public Guid FirmId { get; set; }
		public int ExcelId { get; set; }
		/// <summary>
		/// Both dates are nullable, so a workpaper may have no period set.
		/// </summary>
		public DateTime? StartDate { get; set; }
		public DateTime? EndDate { get; set; }
		public string ClientCode { get; set; }
		public string ClientName { get; set; }
		public WorkpaperEntityType EntityType { get; set; }
		public string LastKnownPath { get; set; }
		public WorkpaperStatus Status { get; set; }
		public IEnumerable<WorkpaperRole> WorkpaperRoles { get; set; }
		/// <summary>
		/// These three plain name strings are kept alongside WorkpaperRoles, and WorkpaperDetails
		/// builds its person search text from them.
		/// </summary>
		public string Partner { get; set; }
		public string Manager { get; set; }
		public string Preparer { get; set; }
		public WorkpaperDetails Details { get; set; }   //Extra details of the workpaper child
		public DateTime CreatedDate { get; set; }
		public DateTime ModifiedDate { get; set; }
	}
}
