// Stand-in for LinkedIn's OAuth 1.0 sign-in, profile and shares: a signed requestToken call gets a
// request token; the authorize page approves the stand-in's user at once and leads to the
// authorize/oob page, which shows the PIN in <div class="access-code">; accessToken trades the
// request token and that PIN for an access token; people/~ answers the user's XML profile and
// people/~/shares records the XML share's comment. Errors come back as <error><status>…</error>.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace WebServices
{
    public partial class Services
    {
        private void RegisterLinkedIn()
        {
            Route("POST", @"api\.linkedin\.com/uas/oauth/requestToken", (request, match) =>
            {
                var consumer = Signed(request, false);
                if (consumer == null) return Response.Form("oauth_problem=signature_invalid", 401);
                var token = Issue(consumer.Key, null);
                // The answer promises expiry in 599 seconds, but nothing here checks a token's
                // age, so a request token stays usable until it is traded.
                return Response.Form("oauth_token=" + token.Value + "&oauth_token_secret=" + System.Uri.EscapeDataString(token.Secret) + "&oauth_expires_in=599");
            });
            Route("GET", @"www\.linkedin\.com/uas/oauth/authorize", (request, match) =>
            {
                Token token;
                var query = request.Query;
                if (!query.ContainsKey("oauth_token") || !Tokens.TryGetValue(query["oauth_token"], out token) || token.Account != null)
                    return Response.Text("<html><body>The token is invalid or has expired.</body></html>");
                token.Account = User;
                token.Verifier = new System.Random().Next(10000, 99999).ToString();
                return Response.Redirect("https://www.linkedin.com/uas/oauth/authorize/oob?oauth_token=" + token.Value);
            });
            Route("GET", @"www\.linkedin\.com/uas/oauth/authorize/oob", (request, match) =>
            {
                Token token;
                var query = request.Query;
                if (!query.ContainsKey("oauth_token") || !Tokens.TryGetValue(query["oauth_token"], out token) || token.Verifier == null)
                    return Response.Text("<html><body>There is no request token to authorize.</body></html>");
                return Response.Text("<html><body><p>You have granted access. Enter this security code in the application:</p><div class=\"access-code\">" + token.Verifier + "</div></body></html>");
            });
            Route("POST", @"api\.linkedin\.com/uas/oauth/accessToken", (request, match) =>
            {
                var verifier = OAuthParameters(request).Where(p => p.Key == "oauth_verifier").Select(p => p.Value).FirstOrDefault();
                var requestToken = Signed(request, true, t => t.Verifier != null && t.Verifier == verifier);
                Token removed;
                if (requestToken == null || !Tokens.TryRemove(requestToken.Value, out removed))
                    return Response.Form("oauth_problem=token_rejected", 401);
                var token = Issue(requestToken.Key, requestToken.Account);
                token.Authorized = true;
                return Response.Form("oauth_token=" + token.Value + "&oauth_token_secret=" + System.Uri.EscapeDataString(token.Secret));
            });
            Route("GET", @"api\.linkedin\.com/v1/people/~", (request, match) => LinkedInCall(request, token =>
                LinkedInXml(new XElement("person", new XElement("first-name", token.Account.FirstName), new XElement("last-name", token.Account.LastName)))));
            Route("POST", @"api\.linkedin\.com/v1/people/~/shares", (request, match) => LinkedInCall(request, token =>
            {
                var comment = XElement.Parse(Encoding.UTF8.GetString(request.Body)).Element("comment");
                // Only a comment element is accepted here, so a share that carries content alone
                // is refused, though LinkedIn took either a comment or content.
                if (comment == null) return LinkedInError(400, "Invalid xml: a share needs a comment or content");
                var post = Record("LinkedIn", "share", token, new Dictionary<string, string> { { "comment", comment.Value } });
                return LinkedInXml(new XElement("update", new XElement("update-key", "UPDATE-" + token.Account.Id + "-" + post.Id)), 201);
            }));
        }

        /// <summary>Answers an API call signed with a valid access token.</summary>
        private Response LinkedInCall(Request request, System.Func<Token, Response> handle)
        {
            var token = Signed(request, true);
            return token == null ? LinkedInError(401, "[unauthorized]. The token used in the OAuth request is not valid.") : handle(token);
        }

        private static Response LinkedInXml(XElement content, int status = 200)
        {
            return Response.Text(new XDeclaration("1.0", "UTF-8", "yes") + content.ToString(), "text/xml; charset=UTF-8", status);
        }

        private static Response LinkedInError(int status, string message)
        {
            return LinkedInXml(new XElement("error", new XElement("status", status), new XElement("message", message)), status);
        }
    }
}
