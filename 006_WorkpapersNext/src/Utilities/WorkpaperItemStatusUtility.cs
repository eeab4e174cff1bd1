/*
 * Builds the list of status choices as DTOs. Exactly six statuses are included, in the order
 * written, and every other enum value is left out. Each DTO carries the enum value, the text from
 * GetDescription and the enum's integer value, so callers can use whichever form they need.
 */
using System.Collections.Generic;
using System.Linq;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using WorkpaperItemStatus = Workpapers.Next.DTOs.Enums.WorkpaperItemStatus;

namespace Workpapers.Next.Utilities
{
    public static class WorkpaperItemStatusUtility
    {
        public static List<WorkpaperItemStatusDto> GetStatusList()
        {
            return new List<WorkpaperItemStatus>
            {
                WorkpaperItemStatus.Manager_Review_Pending,
                WorkpaperItemStatus.Partner_Review_Pending,
                WorkpaperItemStatus.Draft,
                WorkpaperItemStatus.Ready_for_USS_ANZ,
                WorkpaperItemStatus.Review_USS_ANZ,
                WorkpaperItemStatus.Rejected
            }.Select(status => new WorkpaperItemStatusDto
            {
                Status = status,
                Description = status.GetDescription(),
                Value = (int) status
            }).ToList();
        }
    }
}
