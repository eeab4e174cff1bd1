/*
 * Signs a desktop user in through an OpenID Connect server using the system browser and a loopback
 * redirect, and keeps the session's access and identity tokens in memory. The constructor picks a
 * free loopback port and builds an OidcClient around SystemBrowser. SignInAsync runs the
 * interactive login. AttemptLoginAsync and GetTokenAsync reuse the cached access token, or else
 * redeem a refresh token held AES-encrypted in the Windows credential store under the credential
 * name. Each successful login or refresh reloads the user's name and email and, when storing is
 * on, overwrites the saved refresh token; LogoutAsync and ClearStoredToken drop both.
 */
using IxsaLia.NetCore.Encryption.Helpers;

using CredentialManagement;

using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;

using Serilog;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Claims;
using System.Threading.Tasks;

namespace IxsaLia.Identity.DesktopClient
{
    public class AuthClient
    {
        /// <summary>
        /// Target name of the stored credential; saving, loading and deleting all use it.
        /// </summary>
        private readonly string _credentialName;
        /// <summary>
        /// When false, refresh tokens are never written or deleted, but GetTokenAsync still reads a
        /// credential that already exists under the name.
        /// </summary>
        private readonly bool _storeToken;

        /// <summary>
        /// Null or empty means no cached token; ClearStoredToken sets it to empty.
        /// </summary>
        private string _accessToken;
        private string _identityToken;

        private readonly OidcClient _tokenClient;

        /// <summary>
        /// Filled by GetUserInfo; a non-empty name is shown in preference to the email.
        /// </summary>
        private string _name;
        private string _email;

        public AuthClient(string identityServer, string clientId, string scope, string credentialName, bool storeToken)
        {
            _storeToken = storeToken;
            _credentialName = credentialName;
            // Binding to port 0 lets the OS choose a free loopback port, which becomes both the
            // redirect URI and the listener prefix.
            int port = GetRandomUnusedPort();
            // The trailing slash is required for an HttpListener prefix, and the same string is
            // registered as the redirect URI.
            string redirectUrl = $"http://localhost:{port}/";
            
            var browser = new SystemBrowser(redirectUrl, HtmlResponse.AuthResponse);
            var options = new OidcClientOptions
            {
                Authority = identityServer,
                Browser = browser,
                ClientId = clientId,
                RedirectUri = redirectUrl,
                Scope = scope,
                FilterClaims = true,
                LoadProfile = true,
                PostLogoutRedirectUri = redirectUrl,
                RefreshTokenInnerHttpHandler = new HttpClientHandler()
            };

            // Routes the OidcClient library's logging into the global Serilog logger.
            options.LoggerFactory.AddSerilog(Log.Logger);

            _tokenClient = new OidcClient(options);
        }

        private int GetRandomUnusedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Runs the interactive browser login. On failure it returns a not-logged-in result
        /// carrying the library's error text. On success it caches tokens, loads the profile and
        /// saves the refresh token before returning. An exception from StoreRefreshToken, such as
        /// an empty refresh token while storing is on, reaches the caller.
        /// </summary>
        public async Task<LoginDetails> SignInAsync()
        {
            LoginResult result = await _tokenClient.LoginAsync();

            LoginDetails loginDetails;
            if (result.IsError)
            {
                // Errors whose text contains "cancelled" are logged only at debug level; all
                // others are logged as errors.
                if (result.Error.Contains("cancelled"))
                {
                    Log.Debug(result.Error);
                }
                else
                {
                    Log.Error(result.Error);
                }

                loginDetails = new LoginDetails(false, result.Error, "Not Logged In");
            }
            else
            {
                _accessToken = result.AccessToken;
                _identityToken = result.IdentityToken;
                await GetUserInfo();
                StoreRefreshToken(result.RefreshToken);
                // Display text is the full name, or the email when no name claims came back.
                loginDetails = new LoginDetails(true, "Successfully logged in", String.IsNullOrEmpty(_name) ? _email : _name);
            }

            return loginDetails;
        }

        /// <summary>
        /// Reads the userinfo endpoint with the current access token, so it must run after
        /// _accessToken is set. Given "A" and family "B" give "A B"; with only "A" the empty part
        /// is dropped, giving "A".
        /// </summary>
        private async Task GetUserInfo()
        {
            var userInfo = await _tokenClient.GetUserInfoAsync(_accessToken);
            var givenName = userInfo.Claims.FirstOrDefault(c => c.Type == "given_name")?.Value;
            var familyName = userInfo.Claims.FirstOrDefault(c => c.Type == "family_name")?.Value;
            _name = string.Join(" ", new[] { givenName, familyName }.Where(n => !String.IsNullOrEmpty(n)));
            _email = userInfo.Claims.FirstOrDefault(c => c.Type == "email")?.Value;
        }

        /// <summary>
        /// Tries to log in silently, without a browser. On success the display name comes from the
        /// last GetUserInfo call.
        /// </summary>
        public async Task<LoginDetails> AttemptLoginAsync()
        {
            TokenRefreshResult response = await GetTokenAsync();
            return response.IsSuccess ? new LoginDetails(true, "Successfully logged in", String.IsNullOrEmpty(_name) ? _email : _name) 
                : new LoginDetails(false, response.ErrorMessage, "Not Logged In");
        }

        /// <summary>
        /// Logs the exception with its stack trace and returns only its message for the result.
        /// </summary>
        private string HandleError(Exception e)
        {
            Log.Error(e, e.Message);
            return e.Message;
        }

        /// <summary>
        /// Returns the cached access token if it is still usable. Otherwise it loads and decrypts
        /// the stored refresh token, redeems it, updates both tokens and the profile, and saves the
        /// refresh token from the response. Any exception becomes a failure result with a generic
        /// message.
        /// </summary>
        public async Task<TokenRefreshResult> GetTokenAsync()
        {
            try
            {
                if (!String.IsNullOrEmpty(_accessToken) && !IsTokenExpired(_accessToken))
                {
                    return new TokenRefreshResult(true, accessToken: _accessToken);
                }

                var refreshToken = new Credential { Target = _credentialName };
                if (!refreshToken.Exists())
                {
                    return new TokenRefreshResult(false, errorMessage: "No refresh token found.");
                }

                refreshToken.Load();
                // The credential's Password field holds the encrypted refresh token written by
                // StoreRefreshToken.
                var decryptedToken = DecryptToken(refreshToken.Password);
                RefreshTokenResult response = await _tokenClient.RefreshTokenAsync(decryptedToken);
                if (response.IsError)
                {
                    // Thrown so that the catch below turns it into the same failure result as
                    // every other error.
                    throw new Exception("Error refreshing access token.");
                }
                
                _accessToken = response.AccessToken;
                _identityToken = response.IdentityToken;
                await GetUserInfo();
                // The refresh response's token replaces the stored one; if saving throws, the
                // catch below reports failure.
                StoreRefreshToken(response.RefreshToken);
            }
            catch (Exception e)
            {
                var exception = HandleError(new Exception("Error obtaining access token. Please try log in again.", e));
                return new TokenRefreshResult(false, errorMessage: exception);
            }

            return new TokenRefreshResult(true, accessToken: _accessToken);
        }

        /// <summary>
        /// Does nothing when storing is off. Otherwise it encrypts the token and writes it into the
        /// named credential, creating the credential if needed. Throws if the token is blank or the
        /// save fails.
        /// </summary>
        private void StoreRefreshToken(string refreshToken)
        {
            if (!_storeToken)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(refreshToken))
            {
                throw new ArgumentNullException(nameof(refreshToken));
            }

            string encryptedToken = EncryptToken(refreshToken);
            var credential = new Credential { Target = _credentialName };
            if (credential.Exists())
            {
                // Loading first keeps the existing credential's settings, so only its user name
                // and password change.
                credential.Load();
            }
            else
            {
                // A new credential is a generic credential that persists across logon sessions on
                // this computer.
                credential.PersistanceType = PersistanceType.LocalComputer;
                credential.Type = CredentialType.Generic;
            }

            // The credential's user name is the email loaded by GetUserInfo.
            credential.Username = _email;
            credential.Password = encryptedToken;
            bool isSaved = credential.Save();
            if (!isSaved)
            {
                throw new InvalidOperationException("Issue persisting refresh token.");
            }
        }

        #region Encryption
        /// <summary>
        /// Null passes through unchanged. Otherwise the token is encrypted with the key and IV from
        /// EncryptionConstants.
        /// </summary>
        private string EncryptToken(string token)
        {
            if (token == null)
            {
                return null;
            }

            return AesEncryptionHelper.Encrypt(token, EncryptionConstants.TokenEncryptionKey, EncryptionConstants.TokenInitialisationVector);
        }

        /// <summary>
        /// Reverses EncryptToken. Only text encrypted with the same key and IV can be read back.
        /// </summary>
        private string DecryptToken(string encryptedToken)
        {
            if (encryptedToken == null)
            {
                return null;
            }

            return AesEncryptionHelper.Decrypt(encryptedToken, EncryptionConstants.TokenEncryptionKey, EncryptionConstants.TokenInitialisationVector);
        }
        #endregion

        /// <summary>
        /// Null, empty or unparseable tokens count as expired, which sends GetTokenAsync to the
        /// refresh path. The expiry is read from the token's ValidTo, which is in UTC.
        /// </summary>
        private bool IsTokenExpired(string token)
        {
            if (String.IsNullOrEmpty(token))
            {
                return true;
            }

            try
            {
                var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
                var jwtToken = handler.ReadJwtToken(token);
                DateTime expiryDate = jwtToken.ValidTo;
                DateTime dateCheck = DateTime.UtcNow;
                return expiryDate < dateCheck.AddMinutes(-5); // account for 5 minutes clock skew
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Could not read JWT token");
                return true;
            }
        }

        /// <summary>
        /// With single sign-out, the identity token is sent as a hint. OidcClient then adds an
        /// id_token_hint parameter to the end-session URL, which is what makes SystemBrowser wait
        /// for the redirect. Without the hint, the browser is only opened.
        /// </summary>
        public async Task LogoutAsync(bool isSingleSignOut = false)
        {
            LogoutRequest logoutRequest;
            if (isSingleSignOut)
            {
                if (IsTokenExpired(_identityToken))
                {
                    // Refreshes only when the access token has also expired, because GetTokenAsync
                    // returns early while it is still valid.
                    await GetTokenAsync();
                }

                logoutRequest = new LogoutRequest { IdTokenHint = _identityToken };
            }
            else
            {
                logoutRequest = new LogoutRequest();
            }

            // The saved token and cached values are cleared before the browser step, so they are
            // gone even if that step throws.
            ClearStoredToken();
            await _tokenClient.LogoutAsync(logoutRequest);
        }

        /// <summary>
        /// Deletes the saved credential only when storing is on. The cached access token, name and
        /// email are always reset; _identityToken is left as is.
        /// </summary>
        public void ClearStoredToken()
        {
            if (_storeToken)
            {
                var credential = new Credential { Target = _credentialName };
                if (credential.Exists())
                {
                    credential.Delete();
                }
            }

            _accessToken = string.Empty;
            _name = string.Empty;
            _email = string.Empty;
        }

        /// <summary>
        /// Decodes the claims of any JWT string with ReadJwtToken, which throws for a string not in
        /// JWT form.
        /// </summary>
        public List<Claim> GetClaims(string tokenString)
        {
            var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
            var claims = handler.ReadJwtToken(tokenString).Claims;
            return claims.ToList();
        }
    }
}
