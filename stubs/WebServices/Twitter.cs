// Stand-in for Twitter's OAuth 1.0 sign-in and status updates: a signed request_token call gets a
// request token; the authorize page approves the stand-in's user at once, keeps the token in a
// cookie and leads to the bare authorize page, which shows the PIN; access_token trades the
// request token and that PIN for an access token; statuses/update.json records the status.
using System.Collections.Generic;
using System.Linq;

namespace WebServices
{
    public partial class Services
    {
        private void RegisterTwitter()
        {
            Route("POST", @"api\.twitter\.com/oauth/request_token", (request, match) =>
            {
                var consumer = Signed(request, false);
                if (consumer == null) return Response.Text("Failed to validate oauth signature and token", "text/plain", 401);
                var token = Issue(consumer.Key, null);
                return Response.Form("oauth_token=" + token.Value + "&oauth_token_secret=" + token.Secret + "&oauth_callback_confirmed=true");
            });
            Route("GET", @"api\.twitter\.com/oauth/authorize", (request, match) =>
            {
                Token token;
                var query = request.Query;
                if (query.ContainsKey("oauth_token"))
                {
                    var response = Response.Redirect("https://api.twitter.com/oauth/authorize");
                    if (Tokens.TryGetValue(query["oauth_token"], out token) && token.Account == null)
                    {
                        token.Account = User;
                        token.Verifier = new System.Random().Next(1000000, 9999999).ToString();
                        response.Headers["Set-Cookie"] = "oauth_token=" + token.Value + "; path=/";
                    }
                    return response;
                }
                var cookie = request.Cookie("oauth_token");
                if (cookie == null || !Tokens.TryGetValue(cookie, out token) || token.Verifier == null)
                    return Response.Text("<html><body>There is no request token to authorize.</body></html>");
                return Response.Text("<html><body><div id=\"oauth_pin\">Enter this PIN: <code>" + token.Verifier + "</code></div></body></html>");
            });
            Route("POST", @"api\.twitter\.com/oauth/access_token", (request, match) =>
            {
                var verifier = OAuthParameters(request).Where(p => p.Key == "oauth_verifier").Select(p => p.Value).FirstOrDefault();
                var requestToken = Signed(request, true, t => t.Verifier != null && t.Verifier == verifier);
                Token removed;
                if (requestToken == null || !Tokens.TryRemove(requestToken.Value, out removed))
                    return Response.Text("Invalid request token", "text/plain", 401);
                var token = Issue(requestToken.Key, requestToken.Account);
                token.Authorized = true;
                return Response.Form("oauth_token=" + token.Value + "&oauth_token_secret=" + token.Secret
                    + "&user_id=" + token.Account.Id + "&screen_name=" + token.Account.ScreenName);
            });
            Route("POST", @"api\.twitter\.com/1/statuses/update\.json", (request, match) =>
            {
                var token = Signed(request, true);
                var form = request.Form;
                if (token == null)
                    return Response.Json(new { error = "Could not authenticate you.", request = request.Url.AbsolutePath }, 401);
                if (!form.ContainsKey("status"))
                    return Response.Json(new { error = "Missing status.", request = request.Url.AbsolutePath }, 403);
                var post = Record("Twitter", "status", token, new Dictionary<string, string> { { "status", form["status"] } });
                return Response.Json(new { id_str = post.Id, text = form["status"], user = new { id_str = token.Account.Id, screen_name = token.Account.ScreenName } });
            });
        }
    }
}
