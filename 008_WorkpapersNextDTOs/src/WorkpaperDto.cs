/*
 * Carries a workpaper's header data: firm, period dates, client, entity type, last known path,
 * status, role assignments, named partner, manager and preparer, details, and creation and
 * modification times.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs
{
    public class WorkpaperDto
    {
        public Guid Id { get; set; }
        public Guid FirmId { get; set; }
        public int ExcelId { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string ClientCode { get; set; }
        /// <summary>
        /// The null! initialiser only quiets nullable warnings; the name is still null until it is
        /// assigned.
        /// </summary>
        public string ClientName { get; set; } = null!;
        public WorkpaperEntityType EntityType { get; set; }
        /// <summary>
        /// Nullable, so having no recorded path is a valid state.
        /// </summary>
        public string? LastKnownPath { get; set; }
        public WorkpaperStatus Status { get; set; }
        public IEnumerable<WorkpaperRoleDto> WorkpaperRoles { get; set; }
        /// <summary>
        /// Plain name strings held beside WorkpaperRoles. Nothing in this type keeps them in step
        /// with those roles.
        /// </summary>
        public string Partner { get; set; }
        public string Manager { get; set; }
        public string Preparer { get; set; }
        public WorkpaperDetails Details { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}
