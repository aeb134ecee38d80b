using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OAuth2.ClientCredentials
{
    /// <summary>
    ///  Handles caching for the Token Identity Authenticator utility
    /// </summary>
    public class CacheManager
    {
        /// <summary>
        ///  Singleton Design Pattern C# implementation
        /// </summary>
        private static CacheManager instance = null;
        /// <summary>
        /// Shared lock object for creating the instance and for the
        /// dictionary reads and writes.
        /// </summary>
        private static readonly object padlock = new object();

        /// <summary>
        /// Private so the only way to obtain a CacheManager is through Instance.
        /// </summary>
        private CacheManager()
        {
        }

        /// <summary>
        ///   Singleton Property definition
        /// </summary>
        /// <returns> Singleton CacheManager object.</returns>
        public static CacheManager Instance
        {
            get
            {
                // First check skips taking the lock once the instance exists.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        // Second check inside the lock stops two threads that both passed the
                        // first check from each creating an instance.
                        if (instance == null)
                        {
                            instance = new CacheManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        ///   Dictionary representing the cache memory
        /// </summary>
        private Dictionary<string, string> dictionary = new Dictionary<string, string>();

        /// <summary>
        ///  Retrieve the cached token based if exists
        /// </summary>
        /// <param name="authRequest"> Object containing the information to retrieve the token.</param>
        /// <returns> The cached token or NULL if the token doesn't exist.</returns>
        public AuthResponse GetTokenFromCache(AuthRequest authRequest)
        {
            // The key is the whole request as JSON, including client_secret, so the same client id
            // with a different secret or scope gets a separate entry.
            var key = JsonConvert.SerializeObject(authRequest);
            AuthResponse tokenFromCache = null;
            lock (padlock)
            {
                if (dictionary.ContainsKey(key))
                {
                    tokenFromCache = JsonConvert.DeserializeObject<AuthResponse>(dictionary[key]);
                    // An expired token is removed on lookup, so the caller receives null and must
                    // request a new token.
                    if (IsExpired(tokenFromCache))
                    {
                        tokenFromCache = null;
                        dictionary.Remove(key);
                    }
                }
            }
            return tokenFromCache;
        }

        /// <summary>
        ///  Checks whether the token has expired
        /// </summary>
        /// <param name="authResponse"> Object with the token to check.</param>
        /// <returns> True once the received time plus expires_in has passed.</returns>
        private bool IsExpired(AuthResponse authResponse)
        {
            return authResponse.ReceivedAt.AddSeconds(authResponse.ExpiresIn) <= DateTime.UtcNow;
        }

        /// <summary>
        ///  Adds the generated to the cache memory and associate it to a key
        /// </summary>
        /// <param name="authRequest"> Object containing the information to retrieve the token.</param>
        /// <param name="authResponse"> Object with the token to cache.</param>
        public void AddTokenToCache(AuthRequest authRequest, AuthResponse authResponse)
        {
            var key = JsonConvert.SerializeObject(authRequest);
            // An existing entry for the key is kept and the new response is ignored; after an
            // expired entry is dropped by a lookup, the next add succeeds.
            lock (padlock)
            {
                if (!dictionary.ContainsKey(key))
                {
                    dictionary.Add(key, JsonConvert.SerializeObject(authResponse));
                }
            }

        }

        /// <summary>
        ///  Cleans the cache memory
        /// </summary>
        public void CleanCache()
        {
            lock (padlock)
            {
                dictionary.Clear();
            }
        }
    }
}
