/*
 * TeamLightDto gives a team's id, name, optional office id and user count. TeamDto adds the member
 * users and the office summary.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs
{
    public class TeamLightDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid? OfficeId { get; set; }
        public int UserCount { get; set; }
    }

    public class TeamDto : TeamLightDto
    {
        public IEnumerable<UserUltraLightDto> TeamUsers { get; set; }
        public OfficeLightDto Office { get; set; }
    }
}
