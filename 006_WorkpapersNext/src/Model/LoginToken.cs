/*
 * Holds an access-token response deserialised with Newtonsoft.Json. Snake_case JSON names map onto
 * the token fields, and ISO date converters parse the issued and expiry times.
 */
using System;
using Newtonsoft.Json;

namespace Workpapers.Next.Model
{
    internal class LoginToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        [JsonProperty("token_type")]
        public string TokenType { get; set; }
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        public string UserName { get; set; }
        public string Roles { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.IsoDateTimeConverter))]
        public DateTime Issued { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.IsoDateTimeConverter))]
        public DateTime Expires { get; set; }
    }
}
