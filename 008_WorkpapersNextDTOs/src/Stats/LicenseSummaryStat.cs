/*
 * Compares licensed and active users, and licensed and active connections, for one firm identified
 * by Guid, name and CrmId.
 */
using System;

namespace Workpapers.Next.DTOs.Stats
{
    public class LicenseSummaryStat
    {
        public Guid FirmId { get; set; }

        public string CrmId { get; set; }

        public string FirmName { get; set; }

        public int LicensedUsers { get; set; }

        public int ActiveUsers { get; set; }

        public int LicensedConnections { get; set; }

        public int ActiveConnections { get; set; }
    }
}
