/*
 * Pairs a team id with a user id to express team membership.
 */
namespace Workpapers.Next.DTOs.Firms
{
    public class UserTeamModel
    {
        public Guid TeamId { get; set; }
        public Guid UserId { get; set; }
    }
}
