using System;
using System.Threading.Tasks;
using OAuth2.ClientCredentials;

namespace Example
{
    /// <summary>
    ///  Gets a token twice; the second comes from the cache
    /// </summary>
    public static class Program
    {
        /// <summary>
        ///  Runs the example
        /// </summary>
        /// <param name="args"> Token URL, client id, client secret and an optional scope.</param>
        public static async Task Main(string[] args)
        {
            var authenticator = new TokenIdentityAuthenticator(args[0]);
            var authRequest = new AuthRequest(args[1], args[2], args.Length > 3 ? args[3] : "");
            var first = await authenticator.GetTokenAsync(authRequest);
            Console.WriteLine("token: " + first.AccessToken);
            var second = await authenticator.GetTokenAsync(authRequest);
            Console.WriteLine("second from the cache: " + (second.AccessToken == first.AccessToken));
        }
    }
}
