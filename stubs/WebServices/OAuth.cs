// Stand-in for the OAuth 1.0 services' side of a signed request: reads the oauth_ parameters (from
// the Authorization header, else the query) and checks their HMAC-SHA1 signature against the
// registered consumer secret and the token's secret.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WebServices
{
    public partial class Services
    {
        public static Dictionary<string, string> OAuthParameters(Request request)
        {
            var header = request.Header("Authorization");
            if (header == null || !header.StartsWith("OAuth "))
                return request.Query.Where(p => p.Key.StartsWith("oauth_")).ToDictionary(p => p.Key, p => p.Value);
            return header.Substring(6).Split(',').Select(p => p.Trim().Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1].Trim('"')));
        }

        /// <summary>The request's token (or, with no token expected, an empty one) if its signature holds, else null.</summary>
        public Token Signed(Request request, bool withToken, Func<Token, bool> valid = null)
        {
            var oauth = OAuthParameters(request);
            string consumerSecret, signature;
            if (!oauth.ContainsKey("oauth_consumer_key") || !Keys.TryGetValue(oauth["oauth_consumer_key"], out consumerSecret) || !oauth.TryGetValue("oauth_signature", out signature))
                return null;
            Token token = new Token { Key = oauth["oauth_consumer_key"] };
            if (withToken && (!oauth.ContainsKey("oauth_token") || !Tokens.TryGetValue(oauth["oauth_token"], out token) || !(valid ?? (t => t.Authorized))(token)))
                return null;

            // The oauth_ parameters count once, though a client may send them in the query and the header both.
            var parameters = request.Query.Where(p => !oauth.ContainsKey(p.Key)).Concat(oauth.Where(p => p.Key != "oauth_signature" && p.Key != "realm")).ToList();
            var type = request.Header("Content-Type");
            var body = Encoding.UTF8.GetString(request.Body);
            // A body sent with no type is read as a form unless it is XML (as LinkedIn's shares are).
            if (type == null ? !body.StartsWith("<") : type.StartsWith("application/x-www-form-urlencoded"))
                parameters.AddRange(Request.ParseForm(body));
            var text = string.Join("&", parameters.Select(p => new { Key = Encode(p.Key), Value = Encode(p.Value) })
                .OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
            var url = request.Url.Scheme + "://" + request.Url.Host.ToLowerInvariant() + request.Url.AbsolutePath;
            var signatureBase = request.Method + "&" + Encode(url) + "&" + Encode(text);
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(Encode(consumerSecret) + "&" + Encode(withToken ? token.Secret : ""))))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signatureBase))) == signature ? token : null;
        }

        private static string Encode(string value)
        {
            return Uri.EscapeDataString(value ?? "");
        }
    }
}
