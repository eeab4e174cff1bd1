using System;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    /// <summary>
    /// Describes one input slot a stage expects: its kind and the Role number used to match inputs
    /// to it.
    /// </summary>
    public class StageDataDefinitionDto
    {
        public ParamType Type { get; set; }
        public int Role { get; set; }

        /// <summary>
        /// Only relevant for Datum stage params
        /// </summary>
        public DatumType? DatumType { get; set; }
    }
}
