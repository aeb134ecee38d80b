using Newtonsoft.Json;

namespace OAuth2.ClientCredentials
{
    /// <summary>
    ///  Represents the object to handle the Authentication request
    /// </summary>
    public class AuthRequest
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="clientId">Authorization client id header parameter to retrieve the token.</param>
        /// <param name="clientSecret"> Authorization secret header parameter to retrieve the token.</param>
        /// <param name="scope"> Scope to retrieve in access token.</param>
        public AuthRequest(string clientId, string clientSecret, string scope = "")
        {
            // These values, grant_type included, are serialized into the cache key, so adding or
            // renaming a JSON property changes every key.
            this.ClientId = clientId;
            this.ClientSecret = clientSecret;
            this.Scope = scope;
            // Fixed by the constructor and get-only, so every request made through this type asks
            // for the client_credentials grant.
            this.GrantType = "client_credentials";
        }

        /// <summary>
        /// Gets the authorization client id header parameter to retrieve the token.
        /// </summary>
        [JsonProperty("client_id")]
        public string ClientId { set; get; }

        /// <summary>
        /// Gets the authorization secret header parameter to retrieve the token.
        /// </summary>
        [JsonProperty("client_secret")]
        public string ClientSecret { set; get; }

        /// <summary>
        /// Gets the grant type header parameter to retrieve the token.
        /// </summary>
        [JsonProperty("grant_type")]
        public string GrantType { get; }

        /// <summary>Gets the space delimited scope name to retrieve to access token.</summary>
        [JsonProperty("scope")]
        public string Scope { set; get; }
    }
}
