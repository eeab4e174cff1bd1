using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.Exceptions;

namespace Workpapers.Next.Services
{
    /// <summary>
    /// Calls the Smart Workpapers web API. Endpoints are relative to the ApiBaseUrl setting, every
    /// request carries the signed-in user's bearer token, and bodies are Newtonsoft.Json with its
    /// defaults. A failed request throws with the server's own text as the message.
    /// </summary>
    public class ApiService
    {
        /// <summary>
        /// One client for every instance, so connections are reused rather than opened per service.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly Uri _baseUri;

        public ApiService()
        {
            // The key is read when the service is built; a missing key fails here rather than on
            // the first request.
            var baseUrl = AppState.Settings.AppSettings.Settings["ApiBaseUrl"].Value;
            // A trailing slash keeps the last segment of the base when relative endpoints are
            // joined, so "http://host/v1" with "api/users" gives "http://host/v1/api/users".
            _baseUri = new Uri(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/");
        }

        public async Task<T> GetHttpResponseAsync<T>(string endpoint)
        {
            var text = await SendAsync(HttpMethod.Get, endpoint, null);
            return Deserialise<T>(text);
        }

        public async Task<T> PostHttpResponseAsync<T>(string endpoint, HttpContent content)
        {
            var text = await SendAsync(HttpMethod.Post, endpoint, content);
            return Deserialise<T>(text);
        }

        public async Task<T> PutHttpResponseAsync<T>(string endpoint, HttpContent content)
        {
            var text = await SendAsync(HttpMethod.Put, endpoint, content);
            return Deserialise<T>(text);
        }

        public async Task PostHttpAsync(string endpoint, HttpContent content)
        {
            await SendAsync(HttpMethod.Post, endpoint, content);
        }

        public async Task PutHttpAsync(string endpoint, HttpContent content)
        {
            await SendAsync(HttpMethod.Put, endpoint, content);
        }

        public async Task DeleteHttpAsync(string endpoint)
        {
            await SendAsync(HttpMethod.Delete, endpoint, null);
        }

        private async Task<string> SendAsync(HttpMethod method, string endpoint, HttpContent content)
        {
            // A leading slash is dropped so every endpoint stays below the base URL's path.
            var uri = new Uri(_baseUri, endpoint.TrimStart('/'));

            var token = await AppState.LicensingService.GetTokenAsync();
            if (!token.IsSuccess)
            {
                Log.Warning("No access token for {Method} {Uri}: {ErrorMessage}", method, uri, token.ErrorMessage);
                throw new Exception(token.ErrorMessage ?? "Please login to an active account to perform this action.");
            }

            using (var request = new HttpRequestMessage(method, uri) { Content = content })
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                Log.Debug("Api request {Method} {Uri}", method, uri);
                using (var response = await HttpClient.SendAsync(request))
                {
                    var text = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync();

                    if (response.IsSuccessStatusCode)
                    {
                        return text;
                    }

                    var message = GetErrorMessage(response, text);
                    Log.Warning("Api request {Method} {Uri} failed with {StatusCode}: {Message}", method, uri, (int)response.StatusCode, message);

                    // The server refuses a session without MFA; the wording tells whether the user
                    // has MFA and only needs to sign in again, or has none set up.
                    if (response.StatusCode == HttpStatusCode.Forbidden && message.IndexOf("MFA", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        if (message.IndexOf("sign in", StringComparison.OrdinalIgnoreCase) >= 0)
                            throw new NotSignedInWithMfaException(message);

                        throw new NoMfaException(message);
                    }

                    throw new Exception(message);
                }
            }
        }

        /// <summary>
        /// The server's text: the Message (or ASP.NET detail/title) of a JSON error body, else the
        /// body as sent, else the status line when the body is empty.
        /// </summary>
        private static string GetErrorMessage(HttpResponseMessage response, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }

            try
            {
                var token = JToken.Parse(text);
                if (token is JObject error)
                {
                    var message = error["Message"] ?? error["message"] ?? error["detail"] ?? error["title"];
                    if (message != null && message.Type == JTokenType.String)
                    {
                        return message.ToString();
                    }
                }
                else if (token.Type == JTokenType.String)
                {
                    return token.ToString();
                }
            }
            catch (JsonException)
            {
                // Not JSON, so the plain text is the message.
            }

            return text;
        }

        private static T Deserialise<T>(string text)
        {
            // An empty body (e.g. 204 No Content) gives the type's default value.
            if (string.IsNullOrWhiteSpace(text))
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(text);
        }
    }
}
