/*
 * Describes a stored command by id, name, code, flags and timing, plus an optional feature flag
 * id. CommandModel has the same fields without either id.
 */
using Workpapers.Next.DTOs.Enums;
using System;

namespace Workpapers.Next.DTOs.Templates
{
    public class CommandDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string CommandCode { get; set; }
        public bool Replayable { get; set; }
        public bool Auditable { get; set; }
        public bool IsLegacy { get; set; }
        public bool IsDefault { get; set; }
        public CommandTiming Timing { get; set; }
        public Guid? featureFlagId { get; set; }
    }
}
