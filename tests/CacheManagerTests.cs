/*
 * Tests the shared token cache directly, and the authenticator end to end against a local token
 * server. xUnit builds a new class instance for each test, so the constructor empties the single
 * CacheManager.Instance before every test and no entry leaks between tests. The cache tests add
 * tokens made by Token and check what GetTokenFromCache returns for equal, differing, expired and
 * repeated requests.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace OAuth2.ClientCredentials.Tests
{
    /// <summary>
    ///  Tests of the cache and of the authenticator, in one class since the cache is one shared instance
    /// </summary>
    public class CacheManagerTests
    {
        private readonly CacheManager cache = CacheManager.Instance;
        private readonly AuthRequest authRequest = new AuthRequest("id", "secret", "read");

        public CacheManagerTests()
        {
            this.cache.CleanCache();
        }

        /// <summary>
        /// Builds a token whose ReceivedAt defaults to now, so an expiresIn of 0 makes one that is
        /// already out of date.
        /// </summary>
        private static AuthResponse Token(string accessToken, int expiresIn = 3600)
        {
            return new AuthResponse { AccessToken = accessToken, ExpiresIn = expiresIn };
        }

        [Fact]
        public void TokenComesBackForAnEqualRequest()
        {
            cache.AddTokenToCache(authRequest, Token("t1"));
            Assert.Equal("t1", cache.GetTokenFromCache(new AuthRequest("id", "secret", "read")).AccessToken);
        }

        [Fact]
        public void AnotherSecretOrScopeIsAnotherEntry()
        {
            cache.AddTokenToCache(authRequest, Token("t1"));
            Assert.Null(cache.GetTokenFromCache(new AuthRequest("id", "other", "read")));
            Assert.Null(cache.GetTokenFromCache(new AuthRequest("id", "secret", "write")));
        }

        [Fact]
        public void ExpiredTokenIsDroppedSoTheNextAddIsStored()
        {
            // With a lifetime of 0 seconds the test expects a miss, and expects the stale entry
            // not to block the next add.
            cache.AddTokenToCache(authRequest, Token("old", 0));
            Assert.Null(cache.GetTokenFromCache(authRequest));
            cache.AddTokenToCache(authRequest, Token("new"));
            Assert.Equal("new", cache.GetTokenFromCache(authRequest).AccessToken);
        }

        [Fact]
        public void SecondAddKeepsTheFirstToken()
        {
            cache.AddTokenToCache(authRequest, Token("first"));
            // A second add under an equal request is expected to leave the first token in place,
            // not replace it.
            cache.AddTokenToCache(authRequest, Token("second"));
            Assert.Equal("first", cache.GetTokenFromCache(authRequest).AccessToken);
        }

        [Fact]
        public void ConcurrentAddsAreAllStored()
        {
            // Each of 99,999 parallel iterations uses its own client id, "id0" to "id99998", and
            // must read back its own entry at once.
            Parallel.For(0, 99999, i =>
            {
                cache.AddTokenToCache(new AuthRequest("id" + i, "secret"), Token("t"));
                Assert.NotNull(cache.GetTokenFromCache(new AuthRequest("id" + i, "secret")));
            });
        }

        [Fact]
        public void CleanCacheEmptiesTheCache()
        {
            cache.AddTokenToCache(authRequest, Token("t1"));
            cache.CleanCache();
            Assert.Null(cache.GetTokenFromCache(authRequest));
        }

        [Fact]
        public async Task AuthenticatorGetsTheTokenFromTheServerThenFromTheCache()
        {
            var url = "http://127.0.0.1:5081";
            var server = Process.Start(new ProcessStartInfo("dotnet", "TokenServer.dll --urls " + url) { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true });
            try
            {
                // Blocks on the server's output until it reports that it listens, so the first
                // POST does not reach a closed port.
                while (!server.StandardOutput.ReadLine().Contains("Now listening"))
                {
                }
                var authenticator = new TokenIdentityAuthenticator(url + "/token");
                var first = await authenticator.GetTokenAsync(new AuthRequest("client", "secret"));
                Assert.NotEmpty(first.AccessToken);
                // The stand-in makes a new token on every call, so the same token proves the cache.
                Assert.Equal(first.AccessToken, (await authenticator.GetTokenAsync(new AuthRequest("client", "secret"))).AccessToken);
                // The server answers a wrong secret with 401, and EnsureSuccessStatusCode turns
                // that into this exception; the differing secret also means no cached token is
                // returned.
                await Assert.ThrowsAsync<HttpRequestException>(() => authenticator.GetTokenAsync(new AuthRequest("client", "wrong")));
            }
            finally
            {
                // Kept in finally so the server process ends even when an assertion fails.
                server.Kill();
            }
        }
    }
}
