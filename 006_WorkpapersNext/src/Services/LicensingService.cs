/*
 * Handles sign-in and licence state: an AuthClient obtains or prompts for a login, an ApiService
 * fetches a LicensingPackage, and the package's user, firm and licence fields are copied onto the
 * public properties. Silent login runs at most once per session, guarded by a cached task and the
 * AttemptedLogin flag. The interactive Login waits for any running silent attempt, retries it, and
 * only then opens the sign-in prompt. Failures go through ProcessError, which either starts MFA
 * handling or clears licence state using the exception message. Logout resets the flags so a new
 * silent attempt can run, except in the Ixdavels mode, where licence fields are set in the
 * constructor and Logout returns at once.
 */
using System;
using System.Diagnostics;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Windows.Forms;

using IxsaLia.Identity.DesktopClient;

using Serilog;

using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.Exceptions;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities;
using Workpapers.Next.Utilities.Reporting;

namespace Workpapers.Next.Services
{
    public class LicensingService
    {
        private readonly AuthClient _authClient;
        private readonly ApiService _apiService;
        /// <summary>
        /// Shared silent-login task, so callers that arrive while an attempt is running await the
        /// same attempt; it is replaced only once completed, or set to null by Logout.
        /// </summary>
        private Task<bool> _silentLoginTask;

        public ProductType ProductType { get; private set; }
        public bool LoggedIn { get; private set; }
        public string LoginMessage { get; private set; }
        public string UserDisplay { get; private set; }
        /// <summary>
        /// Prefills the login forms: the email of the user who last signed in, kept after logout.
        /// </summary>
        public string LastLoggedInEmail { get; private set; }
        public Guid? UserId { get; private set; }
        public string Firm { get; private set; }
        public Guid? FirmId { get; private set; }
        public bool IsLicensed { get; private set; }
        public string LicenseMessage { get; private set; }

        private string ActivateMfaUrl { get; }

        public event EventHandler LoggedInEvent;

        /// <summary>
        /// Once true, later silent attempts return IsLicensed without calling the auth client; only
        /// Logout sets it back to false.
        /// </summary>
        private bool AttemptedLogin { get; set; }
        /// <summary>
        /// Stops a second interactive sign-in prompt while one is open; Login's finally block
        /// clears it.
        /// </summary>
        private bool CurrentlyPromptedForLogin { get; set; }

        public LicensingService(ProductType type)
        {
            this.ProductType = type;
            this._apiService = new ApiService();

            string identityServerUrl = AppState.Settings.AppSettings.Settings["IdentityServerUrl"].Value;
            string clientId = AppState.Settings.AppSettings.Settings["ClientId"].Value;
            string scope = AppState.Settings.AppSettings.Settings["Scope"].Value;

            this._authClient = new AuthClient(identityServerUrl, clientId, scope, "SmartWorkpapersCredential", true);
            // Enable-authenticator page on the identity server, opened in the browser when
            // MfaRedirect finds no MFA set up.
            this.ActivateMfaUrl = $"{identityServerUrl}/Manage/EnableAuthenticator?logoutOnComplete=true";

            // In this mode the licence is granted locally with no network call and no firm ID.
            if (AppState.IsIxdavels)
            {
                this.GetIxdavelLicensePackageInfo();
            }
        }

        private void GetIxdavelLicensePackageInfo()
        {
            this.Firm = "Ixdavel";
            this.FirmId = null;
            this.IsLicensed = true;
            this.LicenseMessage = null;
            AppState.OpenToHomeOrIndex = true;
        }

        private void SetLicensingInfo(LicensingPackage licensingPackage)
        {
            this.UserId = licensingPackage.User.Id;
            this.UserDisplay = licensingPackage.User.FullName;
            this.Firm = licensingPackage.Firm.Name;
            this.FirmId = licensingPackage.Firm.Id;
            this.IsLicensed = licensingPackage.IsLicensed;
            this.LicenseMessage = licensingPackage.LicensedMessage;
            // A package without Options leaves OpenToHomeOrIndex false.
            AppState.OpenToHomeOrIndex = licensingPackage.Options?.OptionOpenAtHomeOrIndex ?? false;
        }

        /// <summary>
        /// Resets only the licence flag, message and open option; user and firm fields are kept,
        /// and Logout clears them itself.
        /// </summary>
        private void ClearLicensingInfo(string loginMessage)
        {
            this.IsLicensed = false;
            this.LicenseMessage = loginMessage;
            AppState.OpenToHomeOrIndex = false;
        }

        /// <summary>
        /// ActiveLedger requests a product-specific route; on any failure ProcessError has already
        /// updated state, and null is returned.
        /// </summary>
        private async Task<LicensingPackage> GetLicensePackageInfo()
        {
            try
            {
                LicensingPackage licensingInfo;
                if (this.ProductType == ProductType.ActiveLedger)
                {
                    licensingInfo = await this._apiService.GetHttpResponseAsync<LicensingPackage>($"/api/licensing/{AppState.ProductNumber}");
                }
                else
                {
                    licensingInfo = await this._apiService.GetHttpResponseAsync<LicensingPackage>($"/api/licensing");
                }
                return licensingInfo;
            }
            catch (Exception e)
            {
                await this.ProcessError(e);
                return null;
            }
        }

        private async Task ProcessError(Exception e)
        {
            ILogger logger = Log.ForContext("Caller", ReflectionUtils.GetCaller());
            logger.Error(e, "Error attempting login");
            // NotSignedInWithMfaException means MFA exists but this session did not use it, so
            // MfaRedirect gets true and signs in again; NoMfaException leads to the set-up prompt.
            if (e is NoMfaException || e is NotSignedInWithMfaException)
            {
                await this.MfaRedirect(e is NotSignedInWithMfaException);
            }
            else
            {
                this.ClearLicensingInfo(e.Message);
            }
        }

        private async Task MfaRedirect(bool hasMfaEnabled)
        {
            if (hasMfaEnabled)
            {
                // Forced single sign-off, then Login; Logout has reset AttemptedLogin, so Login's
                // silent attempt really contacts the auth client again.
                await Logout(true);
                await Login();
            }
            else
            {
                this.ClearLicensingInfo(string.Empty);
                var res = MessageBox.Show("This service requires that you log in with Multi Factor Authentication. Would you like to set up 2FA now?", "Smart Workpapers", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (res == DialogResult.Yes)
                {
                    this.LoggedIn = false;
                    this._authClient.ClearStoredToken();
                    Process.Start(this.ActivateMfaUrl);
                }
                else
                {
                    this.LoggedIn = false;
                    await Logout();
                    AddinModule.CurrentInstance.UpdateLogoutButton();
                }
            }
        }

        /// <summary>
        /// Example: two calls during one attempt both get the same task; a call after it finishes
        /// creates a new task, which returns the cached IsLicensed because AttemptedLogin is
        /// already true.
        /// </summary>
        public Task<bool> AttemptSilentLoginAsync()
        {
            if (this._silentLoginTask == null || this._silentLoginTask.IsCompleted)
            {
                this._silentLoginTask = this.AttemptSilentLoginAsyncInternal();
            }

            return this._silentLoginTask;
        }

        private async Task<bool> AttemptSilentLoginAsyncInternal()
        {
            if (this.AttemptedLogin)
            {
                return this.IsLicensed;
            }

            ILogger logContext = Log.ForContext("LoginMethod", "AttemptLoginAsync");
            try
            {
                // Set before the await, so a failed attempt also counts as attempted and is not
                // retried until Logout.
                this.AttemptedLogin = true;
                logContext.Information("Attempt Login Async. Caller: {Caller}", ReflectionUtils.GetCaller());
                LoginDetails result = await this._authClient.AttemptLoginAsync();

                this.LoggedIn = result.IsLoggedIn;
                this.LoginMessage = result.LoginMessage;
                this.UserDisplay = result.UserDisplay;

                logContext.Information("Login attempt completed. User {LoggedInResult} logged in", this.LoggedIn ? "is" : "is not");

                await this.AfterLoginProcessing(logContext);
                // Not awaited; reporting runs alongside and the method returns without waiting for
                // it.
                UsageReporting.ReportAsync(new LoginEvent(false));
                AddinModule.CurrentInstance.UpdateLoginButton(this.LoggedIn);
                return this.IsLicensed;
            }
            catch (Exception e)
            {
                await this.ProcessError(e);
                return false;
            }
        }

        public async Task<bool> Login(bool showStatus = false)
        {
            try
            {
                try
                {
                    // Waits, behind a loader, for an in-flight silent attempt so its licence
                    // result is known before deciding to prompt.
                    if (this._silentLoginTask != null && !this._silentLoginTask.IsCompleted)
                    {
                        await UIUtils.RunLoaderAsync(() => this._silentLoginTask, "Silent Login");
                    }

                    if (this.IsLicensed)
                    {
                        return true;
                    }

                    if (showStatus)
                    {
                        AppState.SetStatusBar("Attempting login...");
                    }

                    // True only when licensed, because the silent attempt returns IsLicensed; an
                    // unlicensed or failed attempt falls through to the interactive prompt.
                    if (await this.AttemptSilentLoginAsync())
                    {
                        return this.IsLicensed;
                    }

                    ILogger logContext = Log.ForContext("LoginMethod", "Login");

                    if (this.CurrentlyPromptedForLogin)
                    {
                        return this.IsLicensed;
                    }

                    this.CurrentlyPromptedForLogin = true;

                    if (showStatus)
                    {
                        AppState.SetStatusBar("Redirecting to login...");
                    }
                    var result = await this._authClient.SignInAsync();

                    this.LoggedIn = result.IsLoggedIn;
                    this.LoginMessage = result.LoginMessage;
                    this.UserDisplay = result.UserDisplay;

                    if (this.LoggedIn)
                    {
                        await UIUtils.RunLoaderAsync(async () => await this.AfterLoginProcessing(logContext), "Processing login...");
                    }
                    else
                    {
                        // May replace LoginMessage with a system-time hint, and that updated text
                        // then becomes the LicenseMessage.
                        this.CleanLoginMessage(this.LoginMessage);
                        this.ClearLicensingInfo(this.LoginMessage);
                    }

                    if (showStatus)
                    {
                        AppState.SetStatusBar("Login confirmed, retrieving config...");
                    }

                    if (this.IsLicensed)
                    {
                        return true;
                    }

                    // No dialog for an empty message or one containing "cancelled".
                    if (!string.IsNullOrEmpty(this.LicenseMessage) && !this.LicenseMessage.Contains("cancelled"))
                    {
                        MessageBox.Show(this.LicenseMessage);
                    }

                    this.CurrentlyPromptedForLogin = false;
                    return false;
                }
                catch (Exception e)
                {
                    await this.ProcessError(e);
                    // Shows the exception message that ProcessError stored, or an empty string
                    // after the MFA paths.
                    MessageBox.Show(this.LicenseMessage);
                    return false;
                }
            }
            finally
            {
                // Runs on every return, including the early ones, so the prompt guard never stays
                // set.
                this.CurrentlyPromptedForLogin = false;
                if (showStatus)
                {
                    AppState.ClearStatusBar();
                }
            }
        }

        private async Task AfterLoginProcessing(ILogger logger = null)
        {
            logger = logger ?? Log.Logger;
            LicensingPackage licensingPackage = await this.GetLicensePackageInfo();
            if (licensingPackage != null)
            {
                this.LastLoggedInEmail = licensingPackage.User?.Email;
                // Called with firm and user IDs that may be null when the package lacks them.
                LogBootstrapper.Bootstrap(licensingPackage.Firm?.Id, licensingPackage.User?.Id);
                logger.Information("Licensing package received {@LicensingPackage}", licensingPackage);
            }

            // Only a licensed package fills the properties and raises LoggedInEvent; when the
            // package is null, the message ProcessError already set is kept.
            if (licensingPackage?.IsLicensed == true)
            {
                this.SetLicensingInfo(licensingPackage);
                this.LoggedInEvent?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                this.ClearLicensingInfo(licensingPackage?.LicensedMessage ?? this.LicenseMessage);
            }
        }

        public async Task Logout(bool forceSingleSignOff = false)
        {
            if (AppState.IsIxdavels)
            {
                return;
            }
            try
            {
                // State is reset only after LogoutAsync succeeds; on failure the user stays signed
                // in locally and sees the error.
                await this._authClient.LogoutAsync(forceSingleSignOff);
                this.UserId = null;
                this.Firm = null;
                this.FirmId = null;
                this.ClearLicensingInfo(string.Empty);
                // Clearing the cached task and AttemptedLogin lets the next silent login reach the
                // auth client again.
                this._silentLoginTask = null;
                this.AttemptedLogin = false;
                this.LoggedIn = false;
                this.CurrentlyPromptedForLogin = false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                Log.Error(e, "Error attempting logout");
            }
        }

        internal async Task<TokenRefreshResult> GetTokenAsync()
        {
            return await this._authClient.GetTokenAsync();
        }

        internal System.Collections.Generic.List<Claim> GetClaims(string token)
        {
            return this._authClient.GetClaims(token);
        }

        internal void CleanLoginMessage(string loginMessage)
        {
            // Turns token not-yet-valid or expired errors, typical of clock skew, into a
            // system-time hint; other messages are left unchanged.
            if (loginMessage.Contains("SecurityTokenNotYetValidException") || loginMessage.Contains("SecurityTokenExpiredException"))
            {
                this.LoginMessage = "Your system time may be out of sync. Please sync your system time before retrying.";
            }
        }
    }
}
