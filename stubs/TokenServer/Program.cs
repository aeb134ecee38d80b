// Stand-in OAuth2 token server, not a real authorization server: it lets the library run. One client,
// set by --client_id and --client_secret, gets a new random token for --expires_in seconds from POST /token.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TokenServer
{
    /// <summary>
    ///  Starts the stand-in token server
    /// </summary>
    public static class Program
    {
        /// <summary>
        ///  Serves POST /token for the client-credentials grant
        /// </summary>
        /// <param name="args"> --urls, --client_id, --client_secret and --expires_in.</param>
        public static void Main(string[] args)
        {
            var app = WebApplication.Create(args);
            var clientId = app.Configuration["client_id"] ?? "client";
            var clientSecret = app.Configuration["client_secret"] ?? "secret";
            var expiresIn = int.Parse(app.Configuration["expires_in"] ?? "3600");
            app.MapPost("/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (form["client_id"] != clientId || form["client_secret"] != clientSecret)
                {
                    return Results.Json(new { error = "invalid_client" }, statusCode: 401);
                }
                return Results.Json(new { access_token = Guid.NewGuid().ToString("N"), token_type = "Bearer", expires_in = expiresIn });
            });
            app.Run();
        }
    }
}
