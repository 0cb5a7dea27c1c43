// Stand-in for Google's OAuth 1.0 sign-in and the YouTube profile that the YouTube code reads: a
// signed OAuthGetRequestToken call (OAuth in the query) gets a request token for the asked scope;
// the authorize page approves the stand-in's user at once and leads to a page whose URL carries
// oauth_token_authorized; OAuthGetAccessToken trades the approved request token (OAuth 1.0, no
// verifier) for an access token; gdata's users/default, signed with it, answers the user's entry
// as JSON ({"entry":{"id":{"$t":…},"yt$username":{"$t":…}}}, the form that alt=json asks for).
using System.Collections.Generic;
using System.Linq;

namespace WebServices
{
    public partial class Services
    {
        private const string YouTubeScope = "http://gdata.youtube.com";

        private void RegisterYouTube()
        {
            Route("GET", @"www\.google\.com/accounts/OAuthGetRequestToken", (request, match) =>
            {
                var consumer = Signed(request, false);
                if (consumer == null) return Response.Text("signature_invalid", "text/plain", 400);
                var query = request.Query;
                if (!query.ContainsKey("scope")) return Response.Text("Invalid scope: ", "text/plain", 400);
                var token = Issue(consumer.Key, null, query["scope"]);
                return Response.Form("oauth_token=" + token.Value + "&oauth_token_secret=" + System.Uri.EscapeDataString(token.Secret));
            });
            Route("GET", @"www\.google\.com/accounts/OAuthAuthorizeToken", (request, match) =>
            {
                Token token;
                var query = request.Query;
                if (query.ContainsKey("oauth_token_authorized") && Tokens.TryGetValue(query["oauth_token_authorized"], out token) && token.Account != null)
                    return Response.Text("<html><body>You have granted " + token.Key + " access to your Google Account.</body></html>");
                if (!query.ContainsKey("oauth_token") || !Tokens.TryGetValue(query["oauth_token"], out token) || token.Account != null)
                    return Response.Text("<html><body>The page you requested is invalid.</body></html>", status: 400);
                token.Account = User;
                return Response.Redirect("https://www.google.com/accounts/OAuthAuthorizeToken?oauth_token_authorized=" + token.Value);
            });
            Route("GET", @"www\.google\.com/accounts/OAuthGetAccessToken", (request, match) =>
            {
                var requestToken = Signed(request, true, t => t.Account != null && !t.Authorized);
                Token removed;
                if (requestToken == null || !Tokens.TryRemove(requestToken.Value, out removed))
                    return Response.Text("Invalid AuthSub token.", "text/plain", 400);
                var token = Issue(requestToken.Key, requestToken.Account, requestToken.Scope);
                token.Authorized = true;
                return Response.Form("oauth_token=" + token.Value + "&oauth_token_secret=" + System.Uri.EscapeDataString(token.Secret));
            });
            Route("GET", @"gdata\.youtube\.com/feeds/api/users/default", (request, match) =>
            {
                var token = Signed(request, true, t => t.Authorized && (t.Scope ?? "").Split(' ').Contains(YouTubeScope));
                if (token == null) return Response.Text("<HTML><BODY>Token invalid</BODY></HTML>", status: 401);
                var entry = new Dictionary<string, object>
                {
                    { "id", new Dictionary<string, string> { { "$t", token.Account.Id } } },
                    { "yt$username", new Dictionary<string, string> { { "$t", token.Account.ScreenName } } }
                };
                return Response.Json(new Dictionary<string, object> { { "version", "1.0" }, { "entry", entry } });
            });
        }
    }
}
