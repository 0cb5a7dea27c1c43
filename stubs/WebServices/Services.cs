// Stand-in for the social networks' web services and the feeds they serve: an HTTP proxy on
// 127.0.0.1 that answers plain requests by their absolute URL and https ones (CONNECT host:443)
// under a certificate for that host signed by its own CA. It routes by host and path to the
// networks' handlers (the other files of this folder), which keep their state here, in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;

namespace WebServices
{
    /// <summary>The user whom the sign-in pages approve at once.</summary>
    public class Account
    {
        public string Id, FirstName, LastName;

        public string Name { get { return FirstName + " " + LastName; } }

        public string ScreenName { get { return (FirstName + LastName).ToLowerInvariant(); } }
    }

    /// <summary>A token or code that a service issued, with what it grants.</summary>
    public class Token
    {
        public string Value, Secret, Key, Scope, Verifier;
        public Account Account;
        public bool Authorized;
    }

    /// <summary>What a service was sent and keeps: a post, comment, like, check-in, upload or share.</summary>
    public class Post
    {
        public string Id, Network, Kind, AccountId;
        public Account Account;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public byte[] File;
        public DateTime Created = DateTime.UtcNow;
    }

    public partial class Services : IDisposable
    {
        private readonly TcpListener listener;
        private readonly List<Tuple<string, Regex, Func<Request, Match, Response>>> routes = new List<Tuple<string, Regex, Func<Request, Match, Response>>>();
        private readonly RSA hostKey = RSA.Create(2048);
        private readonly ConcurrentDictionary<string, X509Certificate2> hostCertificates = new ConcurrentDictionary<string, X509Certificate2>();
        private int lastId = 1000;
        private readonly ConcurrentDictionary<string, Token> grants = new ConcurrentDictionary<string, Token>();

        /// <summary>The registered API keys (consumer keys, client ids) and their secrets.</summary>
        public readonly ConcurrentDictionary<string, string> Keys = new ConcurrentDictionary<string, string>();
        public readonly ConcurrentDictionary<string, Token> Tokens = new ConcurrentDictionary<string, Token>();
        public readonly ConcurrentQueue<Post> Posts = new ConcurrentQueue<Post>();
        public Account User = new Account { Id = "100001", FirstName = "Ann", LastName = "Lee" };
        public readonly X509Certificate2 Authority;
        public readonly string Folder;

        public Services(int port = 0, string folder = ".")
        {
            Folder = folder;
            var key = RSA.Create(2048);
            {
                var request = new CertificateRequest("CN=Web services stand-in CA", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
                Authority = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            }
            RegisterFacebook();
            RegisterTwitter();
            RegisterBitLy();
            RegisterFlickr();
            RegisterYouTube();
            RegisterLinkedIn();
            RegisterWindowsLive();
            RegisterFourSquare();
            RegisterGooglePlus();
            RegisterFiles();
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        /// <summary>Points this process's web requests at the stand-in and trusts its CA alone.</summary>
        public void Install()
        {
            WebRequest.DefaultWebProxy = new WebProxy(new Uri("http://127.0.0.1:" + Port), true);
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
            {
                if ((errors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0) return false;
                using (var trust = new X509Chain())
                {
                    trust.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                    trust.ChainPolicy.CustomTrustStore.Add(Authority);
                    trust.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    return trust.Build(new X509Certificate2(certificate));
                }
            };
        }

        public void WriteAuthority(string path)
        {
            File.WriteAllText(path, Authority.ExportCertificatePem());
        }

        public string NewId()
        {
            return Interlocked.Increment(ref lastId).ToString();
        }

        /// <summary>Issues a token; its secret is base64, with + / =, which form answers must encode.</summary>
        public Token Issue(string key, Account account, string scope = null)
        {
            var token = new Token { Value = Guid.NewGuid().ToString("N"), Secret = Convert.ToBase64String(Guid.NewGuid().ToByteArray()), Key = key, Account = account, Scope = scope };
            Tokens[token.Value] = token;
            return token;
        }

        /// <summary>The token if it was issued and is authorized, else null.</summary>
        public Token Check(string value)
        {
            Token token;
            return value != null && Tokens.TryGetValue(value, out token) && token.Authorized ? token : null;
        }

        /// <summary>Issues an OAuth 2.0 code or refresh token (named by its grant type) that Redeem trades, once, for an access token.</summary>
        public string Grant(string grantType, string key, Account account, string scope)
        {
            var grant = new Token { Value = Guid.NewGuid().ToString("N"), Key = key, Account = account, Scope = scope };
            grants[grantType + " " + grant.Value] = grant;
            return grant.Value;
        }

        /// <summary>Answers an OAuth 2.0 token request: its code or refresh token, granted to the client whose
        /// registered id and secret it names, is traded for an access token and a new refresh token (JSON).</summary>
        public Response Redeem(Dictionary<string, string> parameters)
        {
            string secret, grantType, value;
            Token grant;
            parameters.TryGetValue("grant_type", out grantType);
            parameters.TryGetValue(grantType == "refresh_token" ? "refresh_token" : "code", out value);
            if (!parameters.ContainsKey("client_id") || !Keys.TryGetValue(parameters["client_id"], out secret) || !parameters.ContainsKey("client_secret") || parameters["client_secret"] != secret)
                return Response.Json(new { error = "invalid_client", error_description = "The client id or secret is not valid." }, 401);
            if (!grants.TryRemove(grantType + " " + value, out grant) || grant.Key != parameters["client_id"])
                return Response.Json(new { error = "invalid_grant", error_description = "The code or refresh token is not valid." }, 400);
            var token = Issue(grant.Key, grant.Account, grant.Scope);
            token.Authorized = true;
            return Response.Json(new { access_token = token.Value, refresh_token = Grant("refresh_token", grant.Key, grant.Account, grant.Scope), token_type = "Bearer", expires_in = 3600, scope = grant.Scope });
        }

        public Post Record(string network, string kind, Token token, Dictionary<string, string> fields, byte[] file = null)
        {
            var post = new Post { Id = NewId(), Network = network, Kind = kind, AccountId = token.Account.Id, Account = token.Account, Fields = fields, File = file };
            Posts.Enqueue(post);
            return post;
        }

        /// <summary>Routes a method and a "host/path" pattern to a handler.</summary>
        public void Route(string method, string pattern, Func<Request, Match, Response> handler)
        {
            routes.Add(Tuple.Create(method, new Regex("^" + pattern + "$", RegexOptions.IgnoreCase), handler));
        }

        public Response Handle(Request request)
        {
            var target = request.Url.Host + request.Url.AbsolutePath;
            foreach (var route in routes)
            {
                var match = route.Item2.Match(target);
                if (match.Success && route.Item1 == request.Method) return route.Item3(request, match);
            }
            return Response.Text("Not found: " + request.Url, status: 404);
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); } catch { return; }
                ThreadPool.QueueUserWorkItem(state => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    var request = Request.Read(stream, "http", null);
                    if (request == null) return;
                    if (request.Method == "CONNECT")
                    {
                        var connected = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                        stream.Write(connected, 0, connected.Length);
                        var tls = new SslStream(stream);
                        tls.AuthenticateAsServer(CertificateFor(request.Url.Host));
                        stream = tls;
                        request = Request.Read(stream, "https", request.Url.Authority);
                        if (request == null) return;
                    }
                    Response response;
                    try { response = Handle(request); }
                    catch (Exception e) { response = Response.Text(e.ToString(), "text/plain", 500); }
                    response.Write(stream);
                }
                catch (IOException) { }
                catch (SocketException) { }
            }
        }

        private X509Certificate2 CertificateFor(string host)
        {
            return hostCertificates.GetOrAdd(host, name =>
            {
                var request = new CertificateRequest("CN=" + name, hostKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddDnsName(name);
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
                var serial = BitConverter.GetBytes(DateTime.UtcNow.Ticks);
                using (var certificate = request.Create(Authority, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddMonths(6), serial))
                    return certificate.CopyWithPrivateKey(hostKey);
            });
        }

        public void Dispose()
        {
            listener.Stop();
        }

        /// <summary>Serves any other GET from the file of the folder named by its host and path.</summary>
        private void RegisterFiles()
        {
            Route("GET", @"([^/]+)/(.+)", (request, match) =>
            {
                var path = Path.Combine(Folder, match.Groups[1].Value, match.Groups[2].Value);
                if (!File.Exists(path)) return Response.Text("Not found: " + request.Url, status: 404);
                var type = path.EndsWith(".xml") || path.EndsWith(".rss") || path.EndsWith(".atom") ? "application/xml" : "application/octet-stream";
                return new Response { ContentType = type, Body = File.ReadAllBytes(path) };
            });
        }

        /// <summary>Runs the stand-in alone: PORT FOLDER (the folder of its feeds and files).</summary>
        public static void Main(string[] args)
        {
            var services = new Services(int.Parse(args[0]), args.Length > 1 ? args[1] : ".");
            // keys.txt in the folder, if there: a registered API key and its secret on each line.
            var keys = Path.Combine(services.Folder, "keys.txt");
            if (File.Exists(keys))
                foreach (var line in File.ReadLines(keys).Select(l => l.Split(' ')).Where(l => l.Length == 2))
                    services.Keys[line[0]] = line[1];
            var authority = Path.Combine(Path.GetTempPath(), "webservices-ca.pem");
            services.WriteAuthority(authority);
            Console.WriteLine("Listening on 127.0.0.1:{0}; set http_proxy and https_proxy to http://127.0.0.1:{0} and SSL_CERT_FILE to {1}", services.Port, authority);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
