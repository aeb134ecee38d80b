using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace OAuth2.ClientCredentials
{
    /// <summary>
    ///  Retrieves the access token from the token endpoint, through the cache
    /// </summary>
    public class TokenIdentityAuthenticator
    {
        /// <summary>
        ///  Client shared by every request
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        ///  URL of the token endpoint
        /// </summary>
        private readonly string tokenUrl;

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="tokenUrl"> URL of the token endpoint.</param>
        public TokenIdentityAuthenticator(string tokenUrl)
        {
            this.tokenUrl = tokenUrl;
        }

        /// <summary>
        ///  Retrieve the cached token, or else a new one from the token endpoint and cache it
        /// </summary>
        /// <param name="authRequest"> Object containing the information to retrieve the token.</param>
        /// <returns> The token; a failed request throws HttpRequestException.</returns>
        public async Task<AuthResponse> GetTokenAsync(AuthRequest authRequest)
        {
            var authResponse = CacheManager.Instance.GetTokenFromCache(authRequest);
            if (authResponse == null)
            {
                // The request's JSON fields as a form (RFC 6749, 4.4.2).
                var fields = JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(authRequest));
                var response = await client.PostAsync(tokenUrl, new FormUrlEncodedContent(fields));
                response.EnsureSuccessStatusCode();
                authResponse = JsonConvert.DeserializeObject<AuthResponse>(await response.Content.ReadAsStringAsync());
                CacheManager.Instance.AddTokenToCache(authRequest, authResponse);
            }
            return authResponse;
        }
    }
}
