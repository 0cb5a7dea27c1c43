// Stand-in for Twitter's OAuth 1.0 sign-in and status updates: a signed request_token call gets a
// request token; the authorize page approves the stand-in's user at once, keeps the token in a
// cookie and leads to the bare authorize page, which shows the PIN; access_token trades the
// request token and that PIN for an access token; statuses/update.json records the status; the
// search's Atom feed finds the recorded statuses that hold the query.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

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
                return Response.Form("oauth_token=" + token.Value + "&oauth_token_secret=" + System.Uri.EscapeDataString(token.Secret) + "&oauth_callback_confirmed=true");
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
                return Response.Form("oauth_token=" + token.Value + "&oauth_token_secret=" + System.Uri.EscapeDataString(token.Secret)
                    + "&user_id=" + token.Account.Id + "&screen_name=" + token.Account.ScreenName);
            });
            Route("GET", @"search\.twitter\.com/search\.atom", (request, match) => Search(request.Query));
            Route("POST", @"api\.twitter\.com/1/statuses/update\.json", (request, match) =>
            {
                var token = Signed(request, true);
                var form = request.Form;
                if (token == null)
                    return Response.Json(new { error = "Could not authenticate you.", request = request.Url.AbsolutePath }, 401);
                if (!form.ContainsKey("status"))
                    return Response.Json(new { error = "Missing status.", request = request.Url.AbsolutePath }, 403);
                // Any status is recorded and answered, however long it is and even when it repeats
                // an earlier one. Twitter refuses statuses over 140 characters and duplicates of a
                // recent status.
                var post = Record("Twitter", "status", token, new Dictionary<string, string> { { "status", form["status"] } });
                return Response.Json(new { id_str = post.Id, text = form["status"], user = new { id_str = token.Account.Id, screen_name = token.Account.ScreenName } });
            });
        }

        /// <summary>
        /// The statuses holding the query (q), newest first, newer than since_id and at most max_id,
        /// with the links to newer (refresh) and older (next) ones.
        /// </summary>
        private Response Search(Dictionary<string, string> query)
        {
            var q = query.ContainsKey("q") ? query["q"] : "";
            // The query is matched as one case-insensitive substring over every recorded status,
            // however old, and rpp is taken as given. Twitter's search splits the query into
            // words, reads operators such as OR and from:, reaches back only some days, and allows
            // rpp up to 100.
            var statuses = Posts.Where(p => p.Network == "Twitter" && p.Fields["status"].IndexOf(q, System.StringComparison.OrdinalIgnoreCase) >= 0)
                .Where(p => !query.ContainsKey("since_id") || int.Parse(p.Id) > int.Parse(query["since_id"]))
                .Where(p => !query.ContainsKey("max_id") || int.Parse(p.Id) <= int.Parse(query["max_id"]))
                .OrderByDescending(p => int.Parse(p.Id)).Take(query.ContainsKey("rpp") ? int.Parse(query["rpp"]) : 15).ToList();
            XNamespace atom = "http://www.w3.org/2005/Atom";
            var url = "http://search.twitter.com/search.atom?q=" + WebUtility.UrlEncode(q);
            var feed = new XElement(atom + "feed", new XElement(atom + "id", "tag:search.twitter.com,2005:search/" + q), new XElement(atom + "title", q + " - Twitter Search"));
            if (statuses.Count > 0)
            {
                feed.Add(new XElement(atom + "link", new XAttribute("rel", "refresh"), new XAttribute("href", url + "&since_id=" + statuses[0].Id)));
                feed.Add(new XElement(atom + "link", new XAttribute("rel", "next"), new XAttribute("href", url + "&max_id=" + (int.Parse(statuses[statuses.Count - 1].Id) - 1))));
            }
            foreach (var status in statuses)
            {
                var author = status.Account;
                var text = status.Fields["status"];
                // The content is HTML, with the query's matches in <em>.
                var html = q.Length == 0 ? WebUtility.HtmlEncode(text)
                    : string.Join("", System.Text.RegularExpressions.Regex.Split(text, "(" + System.Text.RegularExpressions.Regex.Escape(q) + ")", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                        .Select((part, index) => index % 2 == 1 ? "<em>" + WebUtility.HtmlEncode(part) + "</em>" : WebUtility.HtmlEncode(part)));
                feed.Add(new XElement(atom + "entry",
                    new XElement(atom + "id", "tag:search.twitter.com,2005:" + status.Id),
                    new XElement(atom + "published", status.Created.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'")),
                    new XElement(atom + "link", new XAttribute("type", "text/html"), new XAttribute("rel", "alternate"), new XAttribute("href", "http://twitter.com/" + author.ScreenName + "/statuses/" + status.Id)),
                    new XElement(atom + "title", text),
                    new XElement(atom + "content", new XAttribute("type", "html"), html),
                    new XElement(atom + "author", new XElement(atom + "name", author.ScreenName + " (" + author.Name + ")"), new XElement(atom + "uri", "http://twitter.com/" + author.ScreenName))));
            }
            return Response.Text(feed.ToString(), "application/atom+xml");
        }
    }
}
