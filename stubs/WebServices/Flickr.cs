// Stand-in for Flickr's mobile sign-in and the REST methods that the Flickr code calls: the app's
// mobile auth page (www.flickr.com/auth-{id}, the id being here the app's API key) approves the
// stand-in's user at once, keeps a new mini-token in a cookie and leads to
// http://www.flickr.com/services/auth/, which shows it; flickr.auth.getFullToken trades the
// mini-token for a full token and flickr.auth.oauth.getAccessToken that for an OAuth token and
// secret, both checking api_sig (the MD5 of the secret and the sorted keys and values);
// flickr.test.login, OAuth-signed, tells who signed in. Errors come back as
// <rsp stat="fail"><err code=… msg=…/></rsp>, or as JSON when the call asks format=json.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace WebServices
{
    public partial class Services
    {
        private void RegisterFlickr()
        {
            Route("GET", @"www\.flickr\.com/auth-([^/]+)", (request, match) =>
            {
                var response = Response.Redirect("http://www.flickr.com/services/auth/");
                var key = match.Groups[1].Value;
                if (Keys.ContainsKey(key))
                {
                    var mini = new Token { Value = new Random().Next(100000000, 1000000000).ToString("000-000-000"), Key = key, Account = User, Scope = "mini_token" };
                    Tokens[mini.Value] = mini;
                    response.Headers["Set-Cookie"] = "mini_token=" + mini.Value + "; path=/";
                }
                return response;
            });
            Route("GET", @"www\.flickr\.com/services/auth/", (request, match) =>
            {
                Token mini;
                var cookie = request.Cookie("mini_token");
                if (cookie == null || !Tokens.TryGetValue(cookie, out mini))
                    return Response.Text("<html><body><p>No application has asked for access to your account.</p></body></html>");
                return Response.Text("<html><body><p>Enter this code in the application: <span class=\"code\">" + mini.Value + "</span></p></body></html>");
            });
            Route("GET", @"api\.flickr\.com/services/rest/?", (request, match) =>
            {
                var query = request.Query;
                var method = query.ContainsKey("method") ? query["method"] : "";
                if (method == "flickr.test.login")
                {
                    var token = Signed(request, true);
                    if (token == null) return FlickrFail(request, 98, "Invalid auth token");
                    return Response.Json(new { user = new { id = token.Account.Id, username = new { _content = token.Account.ScreenName } }, stat = "ok" });
                }
                string secret, signature;
                if (!query.ContainsKey("api_key") || !Keys.TryGetValue(query["api_key"], out secret))
                    return FlickrFail(request, 100, "Invalid API Key (Key not found)");
                if (!query.TryGetValue("api_sig", out signature) || signature != FlickrSignature(secret, request))
                    return FlickrFail(request, 96, "Invalid signature");
                Token given, removed;
                var kind = method == "flickr.auth.getFullToken" ? "mini_token" : method == "flickr.auth.oauth.getAccessToken" ? "auth_token" : null;
                if (kind == null) return FlickrFail(request, 112, "Method \"" + method + "\" not found");
                if (!query.ContainsKey(kind) || !Tokens.TryGetValue(query[kind], out given) || given.Key != query["api_key"] || given.Scope != kind
                    || !Tokens.TryRemove(given.Value, out removed))
                    return FlickrFail(request, kind == "mini_token" ? 1 : 98, kind == "mini_token" ? "Mini-token not found" : "Invalid auth token");
                if (kind == "mini_token")
                {
                    var full = Issue(given.Key, given.Account, "auth_token");
                    return FlickrOk(new XElement("auth", new XElement("token", full.Value), new XElement("perms", "write"),
                        new XElement("user", new XAttribute("nsid", full.Account.Id), new XAttribute("username", full.Account.ScreenName), new XAttribute("fullname", full.Account.Name))));
                }
                var access = Issue(given.Key, given.Account);
                access.Authorized = true;
                return FlickrOk(new XElement("auth", new XElement("access_token", new XAttribute("oauth_token", access.Value), new XAttribute("oauth_token_secret", access.Secret))));
            });
        }

        /// <summary>api_sig: the MD5 (lower-case hex) of the secret, then each key and its value, sorted by key.</summary>
        private static string FlickrSignature(string secret, Request request)
        {
            var text = secret + string.Concat(request.Query.Where(p => p.Key != "api_sig").OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + p.Value));
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        private static Response FlickrOk(XElement content)
        {
            return Response.Text(new XElement("rsp", new XAttribute("stat", "ok"), content).ToString(), "text/xml; charset=utf-8");
        }

        private static Response FlickrFail(Request request, int code, string message)
        {
            string format;
            if (request.Query.TryGetValue("format", out format) && format == "json")
                return Response.Json(new { stat = "fail", code = code, message = message });
            return Response.Text(new XElement("rsp", new XAttribute("stat", "fail"), new XElement("err", new XAttribute("code", code), new XAttribute("msg", message))).ToString(), "text/xml; charset=utf-8");
        }
    }
}
