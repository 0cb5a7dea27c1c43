// Stand-in for bit.ly: v3/shorten gives each long URL one short link (the API key must be
// registered with the login as its secret), and the short link redirects to its long URL.
using System.Collections.Concurrent;

namespace WebServices
{
    public partial class Services
    {
        public readonly ConcurrentDictionary<string, string> ShortLinks = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> hashes = new ConcurrentDictionary<string, string>();

        private void RegisterBitLy()
        {
            Route("GET", @"api\.bit\.ly/v3/shorten", (request, match) =>
            {
                var query = request.Query;
                string login;
                if (!query.ContainsKey("apiKey") || !Keys.TryGetValue(query["apiKey"], out login) || !query.ContainsKey("login") || login != query["login"])
                    return Response.Json(new { status_code = 500, status_txt = "INVALID_APIKEY", data = new object[0] });
                if (!query.ContainsKey("longUrl"))
                    return Response.Json(new { status_code = 500, status_txt = "MISSING_ARG_URI", data = new object[0] });
                var longUrl = query["longUrl"];
                var isNew = false;
                // Here global_hash always equals hash, whereas bit.ly gives a user's link a hash
                // of its own apart from the global one.
                var hash = hashes.GetOrAdd(longUrl, url => { isNew = true; return int.Parse(NewId()).ToString("x"); });
                ShortLinks[hash] = longUrl;
                return Response.Json(new
                {
                    status_code = 200,
                    status_txt = "OK",
                    data = new { long_url = longUrl, url = "http://bit.ly/" + hash, hash = hash, global_hash = hash, new_hash = isNew ? 1 : 0 }
                });
            });
            Route("GET", @"bit\.ly/(\w+)", (request, match) =>
            {
                string longUrl;
                return ShortLinks.TryGetValue(match.Groups[1].Value, out longUrl) ? Response.Redirect(longUrl) : Response.Text("Not found", status: 404);
            });
        }
    }
}
