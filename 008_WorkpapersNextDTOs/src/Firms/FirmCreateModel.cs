/*
 * Creation adds optional Dataverse, matching rule set and standard account set ids to the
 * restricted update fields.
 */
namespace Workpapers.Next.DTOs.Firms;

public class FirmCreateModel : FirmRestrictedUpdateModel
{
    public Guid? DataverseId { get; set; }
    public Guid? MatchingRuleSetId { get; set; }
    public Guid? TemplateStandardAccountSetId { get; set; }
}
