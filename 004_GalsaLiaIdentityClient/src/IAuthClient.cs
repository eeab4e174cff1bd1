/*
 * Contract for a login client: it exposes the signed-in user's claim-based details and status,
 * plus password login, silent login from a stored token, logout and access-token retrieval.
 */
using System;
using System.Security.Claims;
using System.Threading.Tasks;

namespace GalsaLia.Identity.Client
{
    public interface IAuthClient
    {
        ClaimsPrincipal ClaimsPrincipal { get; set; }
        Guid UserId { get; }
        string UserDisplay { get; }
        string Name { get; }
        string FirstName { get; }
        string LastName { get; }
        string Email { get; }
        string LastAttemptedLoginEmail { get; }
        bool LoggedIn { get; }
        string LoginMessage { get; }

        Task<bool> LoginAsync(string username, string password);

        Task<bool> AttemptLoginAsync();

        void Logout();

        Task<string> GetTokenAsync();
    }
}
