/*
 * Drives AuthClient against the shared WorkpapersServer fixture through password login, silent
 * login, token renewal, logout and refusal cases. The fixture is created once for the class, so
 * tests that edit its UsersJson restore the original text in a finally block. If a failing
 * assertion skipped that restore, the edited users would leak into later tests. AuthClient keeps
 * its refresh token in the credential store under the target it is given, and the tests read and
 * overwrite it there through CredentialManagement.Credential.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GalsaLia.Identity.Client;
using Xunit;

namespace Workpapers.Tests.Identity
{
    public class PasswordAuthClientTests : IClassFixture<WorkpapersServer>
    {
        private readonly WorkpapersServer _server;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own credential
        /// target and cannot pick up a refresh token stored by another test.
        /// </summary>
        private readonly string _credential = "password-test-" + Guid.NewGuid().ToString("N");

        public PasswordAuthClientTests(WorkpapersServer server)
        {
            _server = server;
        }

        // Password login, userinfo claims, silent login from the stored token, renewal, logout.
        [Fact]
        public async Task LogsInRenewsAndLogsOut()
        {
            var login = new AuthClient(_server.BaseUrl, "smart-workpapers", _credential);
            Assert.True(await login.LoginAsync("sam@example.com", "password"), login.LoginMessage);
            Assert.Equal("Sam Preparer", login.UserDisplay);
            Assert.Equal("sam@example.com", login.Email);
            Assert.NotEqual(Guid.Empty, login.UserId);

            // A buffer longer than the token's life makes every GetTokenAsync renew.
            var silent = new AuthClient(_server.BaseUrl, "smart-workpapers", _credential, accessTokenBufferSeconds: 7200);
            // AttemptLoginAsync takes no password, so it signs in from the refresh token the first
            // client stored under the same credential target; the matching UserId shows both
            // reached the same account.
            Assert.True(await silent.AttemptLoginAsync(), silent.LoginMessage);
            Assert.Equal(login.UserId, silent.UserId);
            var first = await silent.GetTokenAsync();
            var renewed = await silent.GetTokenAsync();
            Assert.False(string.IsNullOrEmpty(renewed));
            Assert.NotEqual(first, renewed);
            Assert.Equal("sam@example.com", silent.LastAttemptedLoginEmail);

            silent.Logout();
            Assert.False(silent.LoggedIn);
            Assert.Equal("Not Logged In", silent.UserDisplay);
            // After Logout, GetTokenAsync yields an empty string, unlike the null it returns when
            // a renewal fails in ASpentRefreshTokenSignsOut.
            Assert.Equal(string.Empty, await silent.GetTokenAsync());
        }

        [Theory]
        [InlineData("wrong", false, "Invalid username or password")]
        [InlineData("password", true, "The user may not sign in.")]
        public async Task RefusesAWrongPasswordOrAnInactiveUser(string password, bool inactive, string message)
        {
            var users = _server.UsersJson;
            // For the wrong-password case this writes back the same text, so only the password
            // differs; for the inactive case it flips the flag to true.
            _server.UsersJson = users.Replace("\"Inactive\": false", "\"Inactive\": " + (inactive ? "true" : "false"));
            try
            {
                var client = new AuthClient(_server.BaseUrl, "smart-workpapers", _credential);

                Assert.False(await client.LoginAsync("sam@example.com", password));
                Assert.False(client.LoggedIn);
                Assert.Equal(message, client.LoginMessage);
                Assert.Equal(string.Empty, await client.GetTokenAsync());
            }
            finally
            {
                _server.UsersJson = users;
            }
        }

        // A user the profile endpoint does not know: the login fails and stores no refresh token.
        [Fact]
        public async Task AFailedProfileLoadFailsTheLogin()
        {
            var users = _server.UsersJson;
            // Removes every Id property together with its trailing comma, so no dangling comma is
            // left behind.
            _server.UsersJson = Regex.Replace(users, "\"Id\": \"[^\"]*\",", string.Empty);
            try
            {
                var client = new AuthClient(_server.BaseUrl, "smart-workpapers", _credential);

                Assert.False(await client.LoginAsync("sam@example.com", "password"));
                Assert.False(client.LoggedIn);
                // Exists checks the credential store directly, showing the failed login left
                // nothing under this test's target.
                Assert.False(new CredentialManagement.Credential { Target = _credential }.Exists());
            }
            finally
            {
                _server.UsersJson = users;
            }
        }

        // The refresh token is used once; a client holding a spent one is signed out.
        [Fact]
        public async Task ASpentRefreshTokenSignsOut()
        {
            var client = new AuthClient(_server.BaseUrl, "smart-workpapers", _credential, accessTokenBufferSeconds: 7200);
            Assert.True(await client.LoginAsync("sam@example.com", "password"));
            var credential = new CredentialManagement.Credential { Target = _credential };
            credential.Load();
            // This is the refresh token stored by login; the next GetTokenAsync renews and
            // replaces it because of the 7200-second buffer.
            var spent = credential.Password;
            Assert.False(string.IsNullOrEmpty(await client.GetTokenAsync()));

            // Writing the old token back makes the client present a refresh token the server has
            // already consumed.
            credential.Password = spent;
            credential.Save();

            // A failed renewal returns null rather than an empty string, clears the login and
            // deletes the stored credential.
            Assert.Null(await client.GetTokenAsync());
            Assert.False(client.LoggedIn);
            Assert.Equal("Error obtaining refresh token", client.LoginMessage);
            Assert.False(new CredentialManagement.Credential { Target = _credential }.Exists());
        }
    }
}
