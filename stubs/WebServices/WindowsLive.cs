// Stand-in for Windows Live's OAuth 2.0 sign-in and Live Connect API: authorize approves the
// stand-in's user at once and redirects to the desktop page with a code; token trades that code,
// or a refresh token, for an access token and a new refresh token; v5.0/me gives the user and
// v5.0/me/share records the JSON message of a token that grants wl.share and names its sender.
// Errors come back as {"error":{"code":…,"message":…}}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace WebServices
{
    public partial class Services
    {
        private void RegisterWindowsLive()
        {
            Route("GET", @"oauth\.live\.com/authorize", (request, match) =>
            {
                var query = request.Query;
                var redirect = query["redirect_uri"];
                if (!query.ContainsKey("client_id") || !Keys.ContainsKey(query["client_id"]))
                    return Response.Redirect(redirect + "?error=unauthorized_client&error_description=" + WebUtility.UrlEncode("The client does not exist."));
                return Response.Redirect(redirect + "?code=" + Grant("authorization_code", query["client_id"], User, query.ContainsKey("scope") ? query["scope"] : ""));
            });
            Route("GET", @"oauth\.live\.com/desktop", (request, match) => Response.Text("<html><body></body></html>"));
            Route("GET", @"oauth\.live\.com/token", (request, match) => Redeem(request.Query));
            Route("GET", @"apis\.live\.net/v5\.0/me", (request, match) => Live(request, null, token =>
                Response.Json(new { id = token.Account.Id, name = token.Account.Name })));
            Route("POST", @"apis\.live\.net/v5\.0/me/share", (request, match) => Live(request, "wl.share", token =>
            {
                var share = JsonSerializer.Deserialize<Dictionary<string, string>>(request.Body);
                if (!share.ContainsKey("message"))
                    return LiveError("request_body_invalid", "The message is missing.", 400);
                Record("Windows Live", "share", token, share);
                return Response.Json(new { message = share["message"], from = new { name = token.Account.Name, id = token.Account.Id } });
            }));
        }

        /// <summary>Answers a Live Connect call whose access token is valid and grants the scope.</summary>
        private Response Live(Request request, string scope, Func<Token, Response> handle)
        {
            var query = request.Query;
            var token = Check(query.ContainsKey("access_token") ? query["access_token"] : null);
            if (token == null)
                return LiveError("request_token_invalid", "The access token isn't valid.", 401);
            if (scope != null && !token.Scope.Split(',', ' ').Contains(scope))
                return LiveError("request_token_missing_scopes", "The access token doesn't grant " + scope + ".", 403);
            return handle(token);
        }

        private static Response LiveError(string code, string message, int status)
        {
            return Response.Json(new { error = new { code = code, message = message } }, status);
        }
    }
}
