using System;
using Newtonsoft.Json;

namespace OAuth2.ClientCredentials
{
    /// <summary>
    ///  Represents the token endpoint's answer to the Authentication request
    /// </summary>
    public class AuthResponse
    {
        /// <summary>Gets the access token.</summary>
        [JsonProperty("access_token")]
        public string AccessToken { set; get; }

        /// <summary>Gets the type of the access token.</summary>
        [JsonProperty("token_type")]
        public string TokenType { set; get; }

        /// <summary>Gets the lifetime of the access token in seconds.</summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { set; get; }

        /// <summary>Gets the moment (UTC) the token was received; kept when read back from the cache.</summary>
        [JsonProperty("received_at")]
        public DateTime ReceivedAt { set; get; } = DateTime.UtcNow;
    }
}
