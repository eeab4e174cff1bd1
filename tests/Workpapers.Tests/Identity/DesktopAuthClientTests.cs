/*
 * Sign-in tests for the desktop AuthClient, run against a WorkpapersServer fixture shared by the
 * class. Each test instance gets its own credential-store target, so stored refresh tokens are not
 * shared between tests. The constructor points PATH at the fixture's browser folder so that the
 * client's browser launch reaches the server. Within limits every interactive sign-in to 60
 * seconds. Tests that swap the browser or edit users.json restore both in finally blocks, because
 * the fixture and PATH outlive a single test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CredentialManagement;
using IxsaLia.Identity.DesktopClient;
using Xunit;

namespace Workpapers.Tests.Identity
{
    /// <summary>
    /// 001's sign-in through the system browser (stubs/browser/xdg-open first on PATH) and the
    /// loopback listener; WinForms, so run under xvfb-run.
    /// </summary>
    public class DesktopAuthClientTests : IClassFixture<WorkpapersServer>
    {
        private const string Scope = "openid profile email offline_access";
        private readonly WorkpapersServer _server;
        private readonly string _credential = "desktop-test-" + Guid.NewGuid().ToString("N");

        public DesktopAuthClientTests(WorkpapersServer server)
        {
            _server = server;
            UseBrowser(server.BrowserFolder);
        }

        /// <summary>
        /// Captured once when the type loads, so each UseBrowser call replaces the prepended folder
        /// instead of stacking another one in front of it.
        /// </summary>
        private static readonly string OriginalPath = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;

        // Mono opens a URL with the first xdg-open on PATH.
        internal static void UseBrowser(string folder)
        {
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + OriginalPath);
        }

        private AuthClient Client() => new AuthClient(_server.BaseUrl, "smart-workpapers", Scope, _credential, true);

        private static async Task<T> Within<T>(Task<T> task)
        {
            // WhenAny returns whichever task ends first. If the 60-second delay wins, the
            // assertion fails instead of the test hanging, though the sign-in task itself is left
            // running.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(60))));
            return await task;
        }

        // Interactive sign-in, then a new client signs in silently from the stored refresh token
        // and reads the token's claims.
        [Fact]
        public async Task SignsInThroughTheBrowserThenSilently()
        {
            var details = await Within(Client().SignInAsync());
            Assert.True(details.IsLoggedIn, details.LoginMessage);
            Assert.Equal("Sam Preparer", details.UserDisplay);

            var stored = new Credential { Target = _credential };
            Assert.True(stored.Exists());
            stored.Load();
            Assert.Equal("sam@example.com", stored.Username);
            // Kept encrypted: the stored text is not a refresh token the server knows.
            using (var http = new HttpClient())
            {
                // The token endpoint is called directly, bypassing AuthClient, so only the raw
                // stored text is put to the server.
                var refused = await http.PostAsync(_server.BaseUrl + "/connect/token", new FormUrlEncodedContent(new[]
                {
                    new System.Collections.Generic.KeyValuePair<string, string>("grant_type", "refresh_token"),
                    new System.Collections.Generic.KeyValuePair<string, string>("client_id", "smart-workpapers"),
                    new System.Collections.Generic.KeyValuePair<string, string>("refresh_token", stored.Password)
                }));
                Assert.Contains("invalid_grant", await refused.Content.ReadAsStringAsync());
            }

            var silent = Client();
            // A new client with the same credential target has no in-memory state, so a success
            // here can only come from the stored token.
            var login = await silent.AttemptLoginAsync();
            Assert.True(login.IsLoggedIn, login.LoginMessage);
            Assert.Equal("Sam Preparer", login.UserDisplay);

            var token = await silent.GetTokenAsync();
            Assert.True(token.IsSuccess, token.ErrorMessage);
            var claims = silent.GetClaims(token.AccessToken);
            Assert.Equal("sam@example.com", claims.Single(c => c.Type == "email").Value);
            Assert.Contains(claims, c => c.Type == "exp");
        }

        // Logout clears the stored token and ends the session through the browser.
        [Fact]
        public async Task LogsOutWithEndSession()
        {
            var client = Client();
            Assert.True((await Within(client.SignInAsync())).IsLoggedIn);

            // LogoutAsync is wrapped by ContinueWith into a Task<bool> so that Within can time it;
            // t.Wait() rethrows any logout failure into the wrapped task.
            await Within(client.LogoutAsync(true).ContinueWith(t => { t.Wait(); return true; }));

            Assert.False(new Credential { Target = _credential }.Exists());
            var after = await client.AttemptLoginAsync();
            Assert.False(after.IsLoggedIn);
            // After logout the credential entry is gone, so the silent path reports the same
            // message as a client that never signed in.
            Assert.Equal("No refresh token found.", after.LoginMessage);
        }

        [Fact]
        public async Task WithoutAStoredTokenTheSilentLoginFails()
        {
            var result = await Client().GetTokenAsync();

            Assert.False(result.IsSuccess);
            Assert.Equal("No refresh token found.", result.ErrorMessage);
        }

        // The user cancels the sign-in dialog while the browser never comes back; a sign-in the
        // server refused for an inactive user ends by itself, with no Cancel.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task ACancelledOrRefusedSignInStoresNothing(bool refused)
        {
            var users = _server.UsersJson;
            if (refused)
            {
                // Flips every user whose JSON holds that exact text to inactive so that the server
                // refuses the sign-in; the original text is put back in the finally block.
                _server.UsersJson = users.Replace("\"Inactive\": false", "\"Inactive\": true");
            }
            else
            {
                var browser = Path.Combine(_server.DataFolder, "browser-that-never-returns");
                Directory.CreateDirectory(browser);
                // An xdg-open that exits at once without opening anything, so no redirect reaches
                // the client's loopback listener and only Cancel can end the sign-in.
                File.WriteAllText(Path.Combine(browser, "xdg-open"), "#!/bin/sh\nexit 0\n");
                // Marked executable, because a plain written file cannot be run from PATH.
                Process.Start("chmod", "+x \"" + Path.Combine(browser, "xdg-open") + "\"").WaitForExit();
                UseBrowser(browser);
            }

            // Polls every 100 ms, up to 300 times, for a LoginMessageBox with a Cancel button
            // anywhere in its control tree. It clicks the button through BeginInvoke so the click
            // runs on the form's UI thread. As a background thread it does not keep the process
            // alive if no dialog appears.
            var canceller = new Thread(() =>
            {
                for (var i = 0; i < 300; i++)
                {
                    Thread.Sleep(100);
                    var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is LoginMessageBox);
                    var cancel = form == null ? null : Buttons(form).FirstOrDefault(b => b.Text == "Cancel");
                    if (cancel != null)
                    {
                        form.BeginInvoke(new Action(cancel.PerformClick));
                        return;
                    }
                }
            }) { IsBackground = true };
            // The refused case starts no canceller, because the server's refusal ends the sign-in
            // by itself.
            if (!refused)
            {
                canceller.Start();
            }

            try
            {
                var details = await Within(Client().SignInAsync());

                Assert.False(details.IsLoggedIn);
                Assert.Equal("Not Logged In", details.UserDisplay);
                Assert.False(new Credential { Target = _credential }.Exists());
            }
            finally
            {
                _server.UsersJson = users;
                UseBrowser(_server.BrowserFolder);
            }
        }

        /// <summary>
        /// Depth-first walk of the control tree: a Button is yielded itself, and any other control
        /// is searched through its children.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Button> Buttons(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => c is Button b ? new[] { b } : Buttons(c));
    }
}
