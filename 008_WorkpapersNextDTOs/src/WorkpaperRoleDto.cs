/*
 * Assigns a user to a workpaper in one role type. It carries the user's name directly and
 * optionally a light user object.
 */
using System;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs
{
    public class WorkpaperRoleDto
    {
        public long Id { get; set; }
        public Guid WorkpaperId { get; set; }
        public WorkpaperRoleType RoleType { get; set; }
        public Guid UserId { get; set; }
        public UserUltraLightDto? User { get; set; }
        public string UserName { get; set; }
    }
}
