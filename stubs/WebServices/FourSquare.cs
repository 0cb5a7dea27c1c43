// Stand-in for Foursquare's OAuth 2.0 sign-in and users/self: authenticate approves the stand-in's
// user at once and redirects to the app's own address with an access token in the fragment;
// v2/users/self checks that token and gives the user. Errors come back as
// {"meta":{"code":…,"errorType":…,"errorDetail":…},"response":{}}.
using System.Net;

namespace WebServices
{
    public partial class Services
    {
        private void RegisterFourSquare()
        {
            Route("GET", @"foursquare\.com/oauth2/authenticate", (request, match) =>
            {
                var query = request.Query;
                var redirect = query["redirect_uri"];
                if (!query.ContainsKey("client_id") || !Keys.ContainsKey(query["client_id"]))
                    return Response.Redirect(redirect + "#error=invalid_client");
                var token = Issue(query["client_id"], User, query.ContainsKey("scope") ? query["scope"] : "");
                token.Authorized = true;
                return Response.Redirect(redirect + "#access_token=" + token.Value);
            });
            Route("GET", @"api\.foursquare\.com/v2/users/self", (request, match) =>
            {
                var query = request.Query;
                var token = Check(query.ContainsKey("oauth_token") ? query["oauth_token"] : null);
                if (token == null)
                    return Response.Json(new { meta = new { code = 401, errorType = "invalid_auth", errorDetail = "OAuth token invalid or revoked." }, response = new { } }, 401);
                return Response.Json(new { meta = new { code = 200 }, response = new { user = new { id = token.Account.Id, firstName = token.Account.FirstName, lastName = token.Account.LastName } } });
            });
        }
    }
}
