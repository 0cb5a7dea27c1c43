// Stand-in for Facebook's sign-in dialog and Graph API: the dialog approves the stand-in's user at
// once and redirects with an access token for the asked scope; the Graph endpoints check that
// token and its scope and record what they are sent. Errors come back in the body as
// {"error":{"message":…,"type":"OAuthException"}}, the form that the Facebook code reads.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace WebServices
{
    public partial class Services
    {
        private void RegisterFacebook()
        {
            Route("GET", @"www\.facebook\.com/dialog/oauth", (request, match) =>
            {
                var query = request.Query;
                var redirect = query["redirect_uri"];
                if (!query.ContainsKey("client_id") || !Keys.ContainsKey(query["client_id"]))
                    return Response.Redirect(redirect + "?error=invalid_client&error_description=" + WebUtility.UrlEncode("Invalid client_id"));
                var token = Issue(query["client_id"], User, query.ContainsKey("scope") ? query["scope"] : "");
                token.Authorized = true;
                return Response.Redirect(redirect + "#access_token=" + token.Value + "&expires_in=0");
            });
            Route("GET", @"www\.facebook\.com/connect/login_success\.html", (request, match) => Response.Text("<html><body>Success</body></html>"));
            Route("GET", @"graph\.facebook\.com/me", (request, match) => Graph(request, null, token =>
                Response.Json(new { id = token.Account.Id, name = token.Account.Name })));
            // This route skips the Graph token check and answers without any access token, whereas
            // the Graph API requires one for an account's posts.
            Route("GET", @"graph\.facebook\.com/(\w+)/posts", (request, match) => FeedPage(request, match.Groups[1].Value));
            Route("POST", @"graph\.facebook\.com/me/feed", (request, match) => Graph(request, "publish_stream", token =>
                Created(Record("Facebook", "post", token, request.Form))));
            Route("POST", @"graph\.facebook\.com/(\w+)/(comments|likes)", (request, match) => Graph(request, "publish_stream", token =>
            {
                if (!Posts.Any(p => p.Network == "Facebook" && p.Id == match.Groups[1].Value))
                    return GraphError("Unsupported post request.", "GraphMethodException");
                var fields = request.Form;
                fields["post"] = match.Groups[1].Value;
                var post = Record("Facebook", match.Groups[2].Value == "likes" ? "like" : "comment", token, fields);
                // A like returns the bare JSON true, while a comment returns the new post's id.
                return post.Kind == "like" ? Response.Text("true", "application/json") : Created(post);
            }));
            Route("POST", @"graph\.facebook\.com/(\w+)/(links|checkins|photos|videos)", (request, match) =>
                Graph(request, match.Groups[2].Value == "checkins" ? "publish_checkins" : "publish_stream", token =>
            {
                if (match.Groups[1].Value != token.Account.Id)
                    return GraphError("(#200) Permissions error", "OAuthException");
                var file = (request.Header("Content-Type") ?? "").StartsWith("multipart")
                    ? request.Parts().Where(p => p.FileName != null).Select(p => p.Data).FirstOrDefault() : null;
                return Created(Record("Facebook", match.Groups[2].Value.TrimEnd('s'), token, request.Form, file));
            }));
        }

        /// <summary>
        /// The account's posts, newest first, a page at a time (since / until a post id, limit), with
        /// the paging links to newer and older ones.
        /// </summary>
        private Response FeedPage(Request request, string accountId)
        {
            var query = request.Query;
            var posts = Posts.Where(p => p.Network == "Facebook" && p.AccountId == accountId && new[] { "post", "link", "photo", "video" }.Contains(p.Kind))
                .Where(p => !query.ContainsKey("since") || int.Parse(p.Id) > int.Parse(query["since"]))
                .Where(p => !query.ContainsKey("until") || int.Parse(p.Id) <= int.Parse(query["until"]))
                .OrderByDescending(p => int.Parse(p.Id)).Take(query.ContainsKey("limit") ? int.Parse(query["limit"]) : 25).ToList();
            var url = "https://graph.facebook.com/" + accountId + "/posts";
            System.Func<Post, string, string> field = (post, name) => post.Fields.ContainsKey(name) ? post.Fields[name] : null;
            return Response.Json(new
            {
                data = posts.Select(p => new
                {
                    id = p.Id,
                    name = field(p, "name"),
                    message = field(p, "message"),
                    type = p.Kind != "post" ? p.Kind : field(p, "link") != null ? "link" : "status",
                    link = field(p, "link"),
                    icon = "http://static.ak.fbcdn.net/rsrc.php/v1/" + p.Kind + ".gif",
                    description = field(p, "description"),
                    // External pictures come wrapped, as the Graph API sends them.
                    picture = field(p, "picture") == null ? null : "https://external.ak.fbcdn.net/safe_image.php?w=90&url=" + WebUtility.UrlEncode(field(p, "picture")),
                    created_time = p.Created.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'")
                }),
                paging = posts.Count == 0 ? null : new { previous = url + "?since=" + posts[0].Id, next = url + "?until=" + (int.Parse(posts[posts.Count - 1].Id) - 1) }
            });
        }

        /// <summary>Answers a Graph call whose access token (query or form) is valid and grants the permission.</summary>
        private Response Graph(Request request, string permission, System.Func<Token, Response> handle)
        {
            var parameters = request.Parameters;
            var token = Check(parameters.ContainsKey("access_token") ? parameters["access_token"] : null);
            if (token == null)
                return GraphError("Invalid OAuth access token.", "OAuthException");
            if (permission != null && !token.Scope.Split(',').Select(s => s.Trim()).Contains(permission))
                return GraphError("(#200) The user hasn't authorized the application to perform this action", "OAuthException");
            return handle(token);
        }

        private static Response Created(Post post)
        {
            return Response.Json(new { id = post.Id });
        }

        private static Response GraphError(string message, string type)
        {
            return Response.Json(new { error = new { message = message, type = type } });
        }
    }
}
