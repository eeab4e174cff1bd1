using CredentialManagement;
using IdentityModel.Client;
using System;
using System.Collections.Generic;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace GalsaLia.Identity.Client
{
    public class AuthClient : IAuthClient
    {
        private readonly string _clientId;
        private readonly string _credentialName;
        private readonly bool _storeToken;
        private readonly string _baseUrl;
        private readonly string _iss;
        private readonly TokenClient _tokenClient;
        private readonly int _accessTokenBufferSeconds;
        private string _accessToken;
        private DateTime _accessTokenExpiry;
        private string _lastAttemptedLoginEmail;
        private string _loginMessage;

        public ClaimsPrincipal ClaimsPrincipal { get; set; }

        public Guid UserId
        {
            get { return Guid.TryParse(GetClaimValue<string>("sub"), out var userId) ? userId : Guid.Empty; }
        }

        public string UserDisplay
        {
            get
            {
                if (!LoggedIn)
                {
                    return "Not Logged In";
                }
                return !string.IsNullOrEmpty(Name) ? Name : Email;
            }
        }

        public string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(FirstName) || !string.IsNullOrEmpty(LastName))
                {
                    return $"{FirstName} {LastName}";
                }

                return string.Empty;
            }
        }

        public string FirstName => GetClaimValue<string>("given_name");

        public string LastName => GetClaimValue<string>("family_name");

        public string Email => GetClaimValue<string>("email");

        public string LastAttemptedLoginEmail
        {
            get
            {
                // Falls back to the username saved with the refresh token, so the last signed-in
                // email survives a restart.
                if (!string.IsNullOrWhiteSpace(_lastAttemptedLoginEmail))
                {
                    return _lastAttemptedLoginEmail;
                }

                var credential = new Credential
                {
                    Target = _credentialName
                };
                if (!credential.Exists())
                {
                    return string.Empty;
                }
                credential.Load();
                return credential.Username;
            }
            set { _lastAttemptedLoginEmail = value; }
        }

        public bool LoggedIn => ClaimsPrincipal?.Identity == null ? false : ClaimsPrincipal.Identity.IsAuthenticated;

        public string LoginMessage
        {
            get
            {
                // A stored error message is hidden while logged in and comes back after logout.
                if (LoggedIn)
                {
                    return "Successfully logged in";
                }

                return _loginMessage;
            }
            private set { _loginMessage = value; }
        }

        public AuthClient(string serverUrl, string clientId, string credentialName, string secret = null, bool storeToken = true, int accessTokenBufferSeconds = 180)
        {
            _clientId = clientId;
            _credentialName = credentialName;
            _storeToken = storeToken;
            // serverUrl should have no trailing slash, or the issuer compared in ValidateToken
            // gets a double slash and every token fails the check.
            _baseUrl = $"{serverUrl}/core/connect";
            _iss = $"{serverUrl}/core";
            _accessTokenBufferSeconds = accessTokenBufferSeconds;
            // A client id without a secret still sends a fixed placeholder secret to the token
            // endpoint.
            _tokenClient = string.IsNullOrEmpty(secret)
                ? new TokenClient(new HttpClient(), new TokenClientOptions { Address = $"{_baseUrl}/token", ClientId = _clientId, ClientSecret = "not_a_secret", ClientCredentialStyle = ClientCredentialStyle.AuthorizationHeader })
                : new TokenClient(new HttpClient(), new TokenClientOptions { Address = $"{_baseUrl}/token", ClientId = _clientId, ClientSecret = secret, ClientCredentialStyle = ClientCredentialStyle.AuthorizationHeader });
        }

        #region private

        private void HandleError(Exception e)
        {
            LoginMessage = e.Message;
        }

        private void EnsureSuccess(dynamic response)
        {
            // Any error response, including from the userinfo call, deletes the stored refresh
            // token and signs the user out before throwing.
            if (response.IsError)
            {
                // this clears the stored token in case
                // the refresh token is invalid.
                ClearStoredToken();
                ClearUserDetails();
                var errorMsg = response.Error;

                // For invalid_grant the server's error_description replaces the code; if it is
                // missing or empty, a generic credentials message is used instead.
                if (errorMsg == "invalid_grant")
                {
                    //revert to normal message
                    //for unrecognized user / password.
                    try
                    {
                        errorMsg = response.Json.GetValue("error_description").ToString();
                        if (string.IsNullOrEmpty(errorMsg)) errorMsg = "Unable to login with your credentials";

                    }
                    catch
                    {
                        errorMsg = "Unable to login with your credentials";
                    }
                }

                throw new Exception(errorMsg);
            }
        }

        private async Task ProcessTokenResponse(TokenResponse response)
        {
            EnsureSuccess(response);
            ValidateToken(response.AccessToken);
            _accessToken = response.AccessToken;
            // The buffer makes the cached token count as expired early: ExpiresIn 3600 with the
            // default 180 gives an expiry 3420 seconds from now. A buffer larger than ExpiresIn
            // puts the expiry in the past, so every call renews.
            _accessTokenExpiry = DateTime.Now.AddSeconds(response.ExpiresIn - _accessTokenBufferSeconds);
            await LoadUserInformation();
            // Runs after LoadUserInformation because the stored username is taken from the Email
            // claim, which is only set once the profile has loaded.
            StoreRefreshToken(response.RefreshToken);
        }

        public async Task<bool> LoginAsync(string username, string password)
        {
            try
            {
                LastAttemptedLoginEmail = username;
                var response = await _tokenClient.RequestPasswordTokenAsync(username, password,
                    "openid profile email offline_access");
                await ProcessTokenResponse(response);
            }
            catch (Exception e)
            {
                HandleError(e);
                return false;
            }
            return true;
        }

        private async Task LoadUserInformation()
        {
            using var userInfoClient = new HttpClient();
            var response = await userInfoClient.GetUserInfoAsync(new UserInfoRequest { Address = $"{_baseUrl}/userinfo", Token = _accessToken });

            // A failed profile load has already signed the user out in EnsureSuccess; it is
            // raised again so the login fails and no refresh token is stored.
            try
            {
                EnsureSuccess(response);
                ClaimsPrincipal = new ClaimsPrincipal(new ClaimsIdentity(response.Claims, "UserInfo"));
                // Also sets the principal on the calling thread so code using
                // Thread.CurrentPrincipal sees the signed-in user.
                Thread.CurrentPrincipal = ClaimsPrincipal;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion private

        #region IAuthClient

        public async Task<bool> AttemptLoginAsync()
        {

            try
            {
                await GetTokenAsync();
                return LoggedIn;
            }
            catch (Exception e)
            {
                HandleError(e);
                return false;
            }
        }

        public void Logout()
        {
            try
            {
                ClearStoredToken();
                ClearUserDetails();
            }
            catch (Exception e)
            {
                HandleError(new Exception("Error logging out", e));
            }
        }

        /// <summary>
        /// Takes a refresh token out of storage and uses it to obtain a new
        /// access code for use with the api.
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetTokenAsync()
        {
            try
            {
                // With storage off, the cached access token is returned as is, even when empty or
                // expired, and no renewal is attempted.
                if (_storeToken && (string.IsNullOrEmpty(_accessToken) || DateTime.Now >= _accessTokenExpiry))
                {
                    var credential = new Credential
                    {
                        Target = _credentialName
                    };

                    // if no refresh token, we're not logged in so return empty.
                    if (!credential.Exists())
                    {
                        return string.Empty;
                    }

                    credential.Load();

                    var response = await _tokenClient.RequestRefreshTokenAsync(credential.Password);
                    // A failed refresh clears the stored token through EnsureSuccess, so the next
                    // call returns empty rather than retrying.
                    await ProcessTokenResponse(response);
                }

                return _accessToken;
            }
            catch (Exception e)
            {
                HandleError(new Exception("Error obtaining refresh token", e));
                // Returns null on error but an empty string when no refresh token is stored;
                // callers can tell the two apart.
                return null;
            }
        }

        #endregion IAuthClient

        private void ClearStoredToken()
        {
            if (_storeToken)
            {
                // delete the local refresh token
                var credential = new Credential
                {
                    Target = _credentialName
                };
                if (credential.Exists())
                {
                    credential.Delete();
                }
            }

            _accessToken = string.Empty;
            // The default DateTime is earlier than any current time, so the next GetTokenAsync
            // always renews.
            _accessTokenExpiry = new DateTime();
        }

        private void ClearUserDetails()
        {
            ClaimsPrincipal = null;
        }

        /// <summary>
        /// Stores a refresh token.
        /// Used to obtain a new access token and handle single sign on.
        /// </summary>
        private void StoreRefreshToken(string refreshToken)
        {
            if (!_storeToken)
            {
                return;
            }

            // With storage on, a response without a refresh token fails the login even though the
            // profile has already loaded.
            if (string.IsNullOrWhiteSpace(refreshToken))
            {
                throw new ArgumentNullException(nameof(refreshToken));
            }

            var credential = new Credential
            {
                Target = _credentialName
            };

            // Loading an existing entry keeps its persistence and type settings; new entries
            // persist for the local computer.
            if (credential.Exists())
            {
                credential.Load();
            }
            else
            {
                credential.PersistanceType = PersistanceType.LocalComputer;
                credential.Type = CredentialType.Generic;
            }

            credential.Username = Email;
            credential.Password = refreshToken;

            if (!credential.Save())
            {
                throw new InvalidOperationException("Issue persisting refresh token.");
            }
        }

        private T GetClaimValue<T>(string type)
        {
            var claim = ClaimsPrincipal?.Claims?.FirstOrDefault(c => c.Type == type);
            if (claim == null)
            {
                return default(T);
            }
            try
            {
                return (T)Convert.ChangeType(claim.Value, typeof(T));
            }
            catch
            {
                return default(T);
            }
        }

        private void ValidateToken(string token)
        {
            Dictionary<string, object> claims = (new JwtSecurityTokenHandler().ReadToken(token) as JwtSecurityToken).Payload;
            // A token without exp or iss skips that check; only claims that are present are
            // validated.
            if (claims.TryGetValue("exp", out object exp))
            {
                var expDate = FromUnixTime(long.Parse(exp.ToString()));
                // exp is in UTC seconds since the epoch, so it is compared against UtcNow, not
                // local time.
                if (DateTime.Compare(expDate, DateTime.UtcNow) <= 0)
                {
                    throw new SecurityTokenValidationException($"Token is expired. Expiration: '{expDate}'. Current: '{DateTime.UtcNow}'");
                }
            }
            if (claims.TryGetValue("iss", out object iss) && !iss.ToString().Equals(_iss, StringComparison.Ordinal))
            {
                throw new SecurityTokenValidationException($"Token issuer mismatch. Expected: '{_iss}' and got: '{iss}'");
            }
        }

        private DateTime FromUnixTime(long unixTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }
    }
}
