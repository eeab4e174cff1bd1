/*
 * OfficeLightDto summarises an office by names, code, Abn, user count and an optional default
 * jurisdiction. OfficeDto adds the address, the office's user memberships and its teams.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.Core.Enums;
using Workpapers.Next.DTOs.Firms;

namespace Workpapers.Next.DTOs
{
    public class OfficeLightDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string TradingName { get; set; }
        public string Code { get; set; }
        public string Abn { get; set; }
        public int UserCount { get; set; }
        /// <summary>
        /// Null when the office has no default jurisdiction set.
        /// </summary>
        public Jurisdiction? DefaultJurisdiction { get; set; }
    }

    public class OfficeDto : OfficeLightDto
    {
        public AddressDto Address { get; set; }
        public IEnumerable<UserOfficeDto> OfficeUsers { get; set; }
        public IEnumerable<TeamDto> OfficeTeams { get; set; }
    }
}
