/*
 * Assigns a user to a workpaper in one WorkpaperRoleType, carrying the user's id, object and name.
 */
using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs
{
	public class WorkpaperRole
	{
		public long Id { get; set; }
		public Guid WorkpaperId { get; set; }
		public WorkpaperRoleType RoleType { get; set; }
		public Guid UserId { get; set; }
		public User User { get; set; }
		public string UserName { get; set; }
	}
}
