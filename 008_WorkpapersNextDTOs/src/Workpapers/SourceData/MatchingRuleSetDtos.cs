/*
 * A named set of matching rules. IsMaster appears on the DTO but not on the model, so it cannot be
 * set through this input shape.
 */
using System;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    public class MatchingRuleSetDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDefault { get; set; }
        public bool IsMaster { get; set; }
    }

    public class MatchingRuleSetModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDefault { get; set; }
    }
}
