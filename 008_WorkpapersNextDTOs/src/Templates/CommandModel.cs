/*
 * Input shape for a command. It has the same name, code, flags and timing as CommandDto, but no Id
 * or feature flag id.
 */
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Templates
{
    public class CommandModel
    {
        public string Name { get; set; }
        public string CommandCode { get; set; }
        public bool Replayable { get; set; }
        public bool Auditable { get; set; }
        public bool IsLegacy { get; set; }
        public bool IsDefault { get; set; }
        public CommandTiming Timing { get; set; }
    }
}
