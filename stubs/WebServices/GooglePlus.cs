// Stand-in for Google's OAuth 2.0 sign-in for installed apps and the Google+ people/me call: auth
// approves the stand-in's user at once and redirects to the approval page, whose title holds
// "code=…" (or "error=…"); o/oauth2/token trades that code for an access token; plus/v1/people/me
// checks the token and its plus.me scope and gives the user. Errors come back as
// {"error":{"code":…,"message":…}}.
using System.Linq;
using System.Net;

namespace WebServices
{
    public partial class Services
    {
        private void RegisterGooglePlus()
        {
            Route("GET", @"accounts\.google\.com/o/oauth2/auth", (request, match) =>
            {
                var query = request.Query;
                var answer = !query.ContainsKey("client_id") || !Keys.ContainsKey(query["client_id"]) ? "error=invalid_client"
                    : "code=" + Grant("authorization_code", query["client_id"], User, query.ContainsKey("scope") ? query["scope"] : "");
                return Response.Redirect("https://accounts.google.com/o/oauth2/approval?response=" + WebUtility.UrlEncode(answer));
            });
            Route("GET", @"accounts\.google\.com/o/oauth2/approval", (request, match) =>
            {
                var answer = WebUtility.HtmlEncode(request.Query["response"]);
                return Response.Text("<html><head><title>" + (answer.StartsWith("code=") ? "Success " : "Denied ") + answer + "</title></head><body>"
                    + "Paste this into the application: " + answer + "</body></html>");
            });
            Route("POST", @"accounts\.google\.com/o/oauth2/token", (request, match) => Redeem(request.Form));
            Route("GET", @"www\.googleapis\.com/plus/v1/people/me", (request, match) =>
            {
                var query = request.Query;
                var token = Check(query.ContainsKey("access_token") ? query["access_token"] : null);
                if (token == null || !token.Scope.Split(' ').Contains("https://www.googleapis.com/auth/plus.me"))
                    return Response.Json(new { error = new { code = 401, message = "Invalid Credentials" } }, 401);
                return Response.Json(new { id = token.Account.Id, displayName = token.Account.Name });
            });
        }
    }
}
