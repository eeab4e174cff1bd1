/*
 * Defines a bot stage by name and code. It lists the previous stage codes that are required and
 * those only recommended, and the data the stage takes. Flags mark whether it needs a documents
 * licence, manual entry or manual intervention, and whether it is optional.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Workpapers.AutomationBots
{
    public class StageDefinitionDto
    {
        public string StageName { get; set; }
        public string StageCode { get; set; }
        public List<string> RequiredPreviousStageCodes { get; set; }
        public List<string> RecommendedPreviousStageCodes { get; set; }
        public List<StageDataDefinitionDto> StageData { get; set; }
        public bool RequiresDocumentsLicense { get; set; }
        public bool ManualEntry { get; set; }
        public bool RequireManualIntervention { get; set; }
        public bool Optional { get; set; }
    }
}
