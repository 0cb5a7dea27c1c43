/*
 * Signs a user in to the microblogging service with OAuth 1.0 and posts status updates for them.
 * Authenticate fetches a request token, keeps it for now in Profile, and sends the embedded
 * browser to the authorize page. BrowserNavigated later scrapes the PIN from that page and calls
 * RetrieveAccessToken, which trades the request token for an access token and saves the profile
 * through TwitterSettings. Every outgoing request is built by CreateRequest, which reads Profile
 * and pin, signs the OAuth parameters with HMAC-SHA1 and puts them in the Authorization header.
 * Replies arrive on background callbacks and end in CompleteAuthentication or CompletePost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using DalsaBex.Social.BaseClasses;
using Microsoft.Phone.Controls;
using System.Security.Cryptography;
using System.IO;
using System.Windows.Navigation;
using System.Text.RegularExpressions;

namespace DalsaBex.Social.Implementations
{
    public class Twitter: BaseSocial
    {
        #region Constants

        /// <summary>
        /// Provides the name of the OAuth consumer key.
        /// </summary>
        private const string OAuthConsumerKeyKey = "oauth_consumer_key";

        /// <summary>
        /// Provides the name of the OAuth version.
        /// </summary>
        private const string OAuthVersionKey = "oauth_version";

        /// <summary>
        /// Provides the name of the OAuth signature method.
        /// </summary>
        private const string OAuthSignatureMethodKey = "oauth_signature_method";

        /// <summary>
        /// Provides the name of the OAuth signature.
        /// </summary>
        private const string OAuthSignatureKey = "oauth_signature";

        /// <summary>
        /// Provides the name of the OAuth timestamp.
        /// </summary>
        private const string OAuthTimestampKey = "oauth_timestamp";

        /// <summary>
        /// Provides the name of the OAuth nonce.
        /// </summary>
        private const string OAuthNonceKey = "oauth_nonce";

        /// <summary>
        /// Provides the name of the OAuth token.
        /// </summary>
        private const string OAuthTokenKey = "oauth_token";

        /// <summary>
        /// Provides the name of the OAuth token secret.
        /// </summary>
        private const string OAuthTokenSecretKey = "oauth_token_secret";

        /// <summary>
        /// Provides the name of the OAuth verifier.
        /// </summary>
        private const string OAuthVerifierKey = "oauth_verifier";

        /// <summary>
        /// Provides the name of the OAuth post body.
        /// </summary>
        private const string OAuthPostBodyKey = "post_body";

        /// <summary>
        /// The URL for obtaining a request token.
        /// </summary>
        private const string RequestUrl = "https://api.twitter.com/oauth/request_token";

        /// <summary>
        /// The URL for obtaining user authorization for Twitter access.
        /// </summary>
        private const string AuthorizeUrl = "https://api.twitter.com/oauth/authorize";

        /// <summary>
        /// The URL for obtaining an access token.
        /// </summary>
        private const string AccessUrl = "https://api.twitter.com/oauth/access_token";

        /// <summary>
        /// The version of OAuth being used.
        /// </summary>
        private const string OAuthVersion = "1.0";

        /// <summary>
        /// The signature type being used to sign requests.
        /// </summary>
        private const string Hmacsha1SignatureType = "HMAC-SHA1";

        #endregion

        #region Static Fields

        /// <summary>
        /// One shared generator for all instances, used only by GenerateNonce.
        /// </summary>
        private static readonly Random Random = new Random();

        /// <summary>
        /// Characters that UrlEncode percent-encodes after Uri.EscapeDataString, so these five
        /// always come out as %XX whatever EscapeDataString does with them.
        /// </summary>
        private static readonly string[] UriRfc3986CharsToEscape = new[] { "!", "*", "'", "(", ")" };

        /// <summary>
        /// Lookup from a 4-bit value (0 to 15) to its uppercase hex digit, indexed by
        /// EscapeAsciiChar.
        /// </summary>
        private static readonly char[] HexUpperChars = new[]
										  {
											  '0', '1', '2', '3', '4', '5', '6', '7',
											  '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
										  };
        #endregion

        #region Member Variables

        /// <summary>
        /// PIN scraped from the authorize page. CreateRequest adds it as oauth_verifier whenever it
        /// is non-empty, and BrowserNavigated clears it once the access-token request has been
        /// built.
        /// </summary>
        private String pin;

        #endregion

        public Twitter()
            : base()
        {
            // Restores any profile saved by an earlier sign-in, so a restarted app counts as
            // authenticated without signing in again.
            Profile = TwitterSettings.Instance.Profile;
        }

        public override bool IsAuthenticated
        {
            get
            {
                // Authenticated means a profile exists and its access token holds more than
                // whitespace.
                return Profile != null && !string.IsNullOrWhiteSpace(Profile.AccessToken);
            }
        }

        public override string Network
        {
            get { return "Twitter"; }
        }

        public override void Disconnect()
        {
            base.Disconnect();
            // Clears the saved profile as well, so a new instance will not load the old tokens in
            // its constructor.
            TwitterSettings.Instance.Profile = null;
        }

        #region Authenticate
        public override void Authenticate(WebBrowser browser)
        {
            // The handler watches every page load and acts only when the page is the bare
            // authorize URL, which is where the PIN is shown.
            browser.LoadCompleted += BrowserNavigated;
            // A new sign-in starts without the saved tokens, so this request is signed with the
            // consumer secret alone.
            Profile = null;
            var request = CreateRequest("POST", RequestUrl);

            request.BeginGetResponse((result) =>
            {
                try
                {
                    // The request is passed as the async state in the last argument of
                    // BeginGetResponse and read back here.
                    var r = result.AsyncState as HttpWebRequest;

                    if (r == null)
                        throw new ArgumentNullException("result", "Request parameter is null");

                    using (var response = r.EndGetResponse(result))
                    using (var responseStream = response.GetResponseStream())
                    {
                        using (StreamReader responseReader = new StreamReader(responseStream))
                        {
                            String responseText = responseReader.ReadToEnd();
                            var parts = ExtractTokenInfo(responseText);
                            // The reply carries the temporary request token and its secret. They
                            // are stored in AccessToken and RefreshToken so that CreateRequest
                            // signs the later access-token request with them.
                            Profile = new BaseProfile()
                            {
                                AccessToken = parts.Where(kvp => kvp.Key == OAuthTokenKey).Select(kvp => kvp.Value).FirstOrDefault(),
                                RefreshToken = parts.Where(kvp => kvp.Key == OAuthTokenSecretKey).Select(kvp => kvp.Value).FirstOrDefault()
                            };

                            // The request token in the query string makes this URL differ from
                            // AuthorizeUrl, so this first page load does not trigger
                            // BrowserNavigated's PIN scan.
                            var loginUrl = new Uri(AuthorizeUrl + "?oauth_token=" + Profile.AccessToken);
                            // The callback runs on a background thread, and the WebBrowser control
                            // can only be driven from the UI thread.
                            browser.Dispatcher.BeginInvoke(() =>
                            {
                                browser.Navigate(loginUrl);
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including an empty reply (ExtractTokenInfo then returns null
                    // and the LINQ query throws), is reported as a failed sign-in.
                    CompleteAuthentication(false, e);
                }
			}, request);
        }
        #endregion

        #region Signing Requests

        /// <summary>
        /// Changes the caller's dictionary in place: it adds the token, the verifier, the fields
        /// GenerateSignature sets, and finally the signature. The Authorization header is then
        /// built from every key that starts with "oauth_".
        /// </summary>
        private HttpWebRequest CreateRequest(string httpMethod, string requestUrl, IDictionary<string, string> requestParameters = null )
        {
            if (requestParameters == null)
                requestParameters = new System.Collections.Generic.Dictionary<string, string>();

            // With no stored token the signing key ends in a bare "&", as GenerateSignature shows.
            string secret = "";
            if (Profile != null && !String.IsNullOrEmpty(Profile.AccessToken))
            {
                requestParameters[OAuthTokenKey] = Profile.AccessToken;
                // The secret paired with the token sits in RefreshToken: the request-token secret
                // during sign-in, the access-token secret after it.
                secret = Profile.RefreshToken;
            }
             
            if (!String.IsNullOrEmpty(pin))
                requestParameters[OAuthVerifierKey] = pin;

            // The query is cut from the URL the request is sent to and passed separately, so its
            // pairs are still signed. For example, "…/update.json?a=1" is sent to "…/update.json",
            // and a=1 goes into the signature base.
            var uri = new Uri(requestUrl);
            var normalizedUrl = requestUrl;
            if (!string.IsNullOrEmpty(uri.Query))
                normalizedUrl = requestUrl.Replace(uri.Query, "");
			var signature = GenerateSignature(httpMethod, normalizedUrl, uri.Query, requestParameters, secret);
            // The Base64 signature can contain '+', '/' and '=', so it is encoded here because
            // GenerateAuthorizationHeader inserts values unchanged.
            requestParameters[OAuthSignatureKey] = UrlEncode(signature);

            var request = WebRequest.CreateHttp(normalizedUrl);
            request.Method = httpMethod;

            request.Headers[HttpRequestHeader.Authorization] = GenerateAuthorizationHeader(requestParameters);

            return request;
        }

        /// <summary>
        /// Adds the consumer key, version, a fresh nonce, the timestamp and the method to
        /// requestParameters, so a dictionary reused for another request gets new nonce and
        /// timestamp values. The HMAC key is "encodedConsumerSecret&amp;encodedTokenSecret".
        /// </summary>
        public string GenerateSignature(string httpMethod, string normalizedUrl, string queryString, IDictionary<string, string> requestParameters, string secret=null)
        {
            requestParameters[OAuthConsumerKeyKey] = ApiKey;
            requestParameters[OAuthVersionKey] = OAuthVersion;
            requestParameters[OAuthNonceKey] = GenerateNonce();
            requestParameters[OAuthTimestampKey] = GenerateTimeStamp();
            requestParameters[OAuthSignatureMethodKey] = Hmacsha1SignatureType;

            var signatureBase = GenerateSignatureBase(httpMethod, normalizedUrl, queryString, requestParameters);
            var hmacsha1 = new HMACSHA1
            {
                Key = Encoding.UTF8.GetBytes(
                    string.Format(
                        "{0}&{1}",
                        UrlEncode(ApiSecret),
                        string.IsNullOrEmpty(secret) ? string.Empty : UrlEncode(secret)))
            };

            return ComputeHash(signatureBase, hmacsha1);
        }

        /// <summary>
        /// Generates a unique nonce for a twitter request.
        /// </summary>
        /// <returns>A unique Oauth nonce value</returns>
        public static string GenerateNonce()
        {
            // Random.Next excludes its upper bound, so nonces fall from 123456 to 9999998.
            return Random.Next(123456, 9999999).ToString();
        }

        /// <summary>
        /// Generates a timestamp for a twitter request. 
        /// </summary>
        /// <returns>A valid timestamp representation.</returns>
        public static string GenerateTimeStamp()
        {
            var currentDateTime = DateTime.UtcNow;
            // Seconds since the Unix epoch in UTC. Convert.ToInt64 rounds the fractional seconds
            // to the nearest whole number rather than cutting them off.
            var timeSpan = currentDateTime - new DateTime(1970, 1, 1, 0, 0, 0, 0);

            return (Convert.ToInt64(timeSpan.TotalSeconds)).ToString();
        }

        /// <summary>
        /// Generates a normalized url encoded signature base.
        /// </summary>
        /// <param name="httpMethod">The Http method (GET/POST etc.)</param>
        /// <param name="normalizedUrl">The unencoded url with its protocol (http://api.twitter.com/1/statuses/user_timeline.json don't include any query string, this will be supplied by the parameters if necessary).</param>
        /// <param name="queryString"></param>
        /// <param name="requestParameters">The request parameters.</param>
        /// <returns>A valid OAuth signature.</returns>
        public static string GenerateSignatureBase(string httpMethod, string normalizedUrl, string queryString, IDictionary<string, string> requestParameters)
        {
            // Query pairs are added with their raw text, not decoded, and are sorted together with
            // the OAuth fields below.
            var requestQsParameters = new List<KeyValuePair<string, string>>(GetQueryParameters(queryString));
            requestQsParameters.Add(new KeyValuePair<string, string>(OAuthVersionKey, requestParameters[OAuthVersionKey]));
            requestQsParameters.Add(new KeyValuePair<string, string>(OAuthNonceKey, requestParameters[OAuthNonceKey]));
            requestQsParameters.Add(new KeyValuePair<string, string>(OAuthTimestampKey, requestParameters[OAuthTimestampKey]));
            requestQsParameters.Add(new KeyValuePair<string, string>(OAuthSignatureMethodKey, requestParameters[OAuthSignatureMethodKey]));
            requestQsParameters.Add(new KeyValuePair<string, string>(OAuthConsumerKeyKey, requestParameters[OAuthConsumerKeyKey]));

            // This is the same list, not a copy, so the additions below go into
            // requestQsParameters too.
            var sigParameters = requestQsParameters;

            if (requestParameters.ContainsKey(OAuthVerifierKey))
                sigParameters.Add(new KeyValuePair<string, string>(OAuthVerifierKey, requestParameters[OAuthVerifierKey]));

            if (requestParameters.ContainsKey(OAuthTokenKey))
                sigParameters.Add(new KeyValuePair<string, string>(OAuthTokenKey, requestParameters[OAuthTokenKey]));

            // Sorts by key, then by value where keys are equal, using culture-aware
            // string.Compare.
            sigParameters.Sort(
                (kvp1, kvp2) =>
                (kvp1.Key == kvp2.Key) ? string.Compare(kvp1.Value, kvp2.Value) : string.Compare(kvp1.Key, kvp2.Key));

            string parameterString = BuildParameterString(sigParameters);

            // Post supplies the body already encoded as "status=…". It is added after the sorted
            // list, not sorted with it.
            if (requestParameters.ContainsKey(OAuthPostBodyKey))
            {
                parameterString = parameterString + "&" + requestParameters[OAuthPostBodyKey];
            }

            // Create the base string.
            var sb = new StringBuilder();
            // The result has the form "POST&encodedUrl&encodedParams". Parameter values that are
            // already encoded get encoded a second time in the last part.
            sb.AppendFormat("{0}&", httpMethod);
            sb.AppendFormat("{0}&", UrlEncode(normalizedUrl));
            sb.AppendFormat("{0}", UrlEncode(parameterString));

            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Gets an ordered array of name and value pairs extracted from the query string.
        /// </summary>
        /// <returns>An ordered array of name and value pairs extracted from the query string.</returns>
        private static IEnumerable<KeyValuePair<string, string>> GetQueryParameters(string queryString)
        {
            // A null or empty query gives an empty list.
            var kvps = new List<KeyValuePair<string, string>>();

            if (string.IsNullOrEmpty(queryString))
                return kvps;

            queryString = queryString.Trim('?');

            // Only pieces with exactly one '=' are kept. From "a=1&flag&b=x=y" only (a, 1)
            // survives.
            var p = queryString.Split('&');
            return p
                .Select(pair => new { pair, bits = pair.Split('=') })
                .Where(a => a.bits.Length == 2)
                .Select(a => new KeyValuePair<string, string>(a.bits[0], a.bits[1]))
                .ToArray();
        }

        /// <summary>
        /// Builds a signature string from the supplied collection of Key-Value pairs.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>A formated and concatenated string of the supplied key-value pairs..</returns>
        private static string BuildParameterString(IEnumerable<KeyValuePair<string, string>> parameters)
        {
            // Keys and values are joined as "k=v" separated by '&', with no encoding, so callers
            // must pass values that are already encoded.
            var sb = new StringBuilder();

            foreach (KeyValuePair<string, string> kvp in parameters)
            {
                if (sb.Length > 0)
                    sb.Append('&');

                sb.AppendFormat("{0}={1}", kvp.Key, kvp.Value);
            }

            return sb.ToString();
        }

        /// <summary>
        /// URl encodes a string in the specific manner expected by Twitter's OAuth implementation.
        /// </summary>
        /// <param name="value">The string to encode.</param>
        /// <returns>A url encoded string.</returns>
        /// <remarks>See http://dev.twitter.com/pages/auth#encoding</remarks>
        public static string UrlEncode(string value)
        {
            // Both this call and the loop below encode the whole string, including '&' and '='. A
            // null value makes EscapeDataString throw.
            var result = new StringBuilder(Uri.EscapeDataString(value));
            foreach (var t in UriRfc3986CharsToEscape)
                result.Replace(t, HexEscape(t[0]));

            return result.ToString();
        }

        public static string HexEscape(char character)
        {
            // Works correctly only for characters below 256, which holds for the five characters
            // UrlEncode passes in. For example, '(' (0x28) becomes "%28".
            var cc = new char[3];
            var pos = 0;
            EscapeAsciiChar(character, cc, ref pos);
            return new string(cc);
        }

        private static void EscapeAsciiChar(char ch, char[] to, ref int pos)
        {
            to[pos++] = '%';
            // The top nibble of the low byte picks the first digit and the bottom nibble the
            // second.
            to[pos++] = HexUpperChars[(ch & 240) >> 4];
            to[pos++] = HexUpperChars[ch & 15];
        }

        /// <summary>
        /// Hashes the supplied string data using the provided HashAlgorithm.
        /// </summary>
        /// <param name="data">The data to hash.</param>
        /// <returns></returns>
        /// <remarks>At present this implementation only supports HMAC-SHA1</remarks>
        private static string ComputeHash(string data, HashAlgorithm hashAlgorithm)
        {
            // The input is hashed as UTF-8, and the 20-byte SHA-1 digest becomes a 28-character
            // Base64 string.
            var dataArray = Encoding.UTF8.GetBytes(data);
            byte[] hashBytes = hashAlgorithm.ComputeHash(dataArray);

            return Convert.ToBase64String(hashBytes);
        }

        /// <summary>
        /// Generates a header authentication string for a collection of request parameters.
        /// </summary>
        /// <param name="requestParameters">The request parameters.</param>
        /// <returns>A valid header authentication string</returns>
        public static string GenerateAuthorizationHeader(IDictionary<string, string> requestParameters)
        {
            var sb = new StringBuilder();

            // Keys appear in the dictionary's enumeration order. post_body is left out because it
            // lacks the "oauth_" prefix.
            foreach (var p in requestParameters)
            {
                if (p.Key.StartsWith("oauth_"))
                {
                    if (sb.Length > 0)
                        sb.Append(",");

                    // Values are quoted but not encoded, so the signature must already be encoded,
                    // as CreateRequest does.
                    sb.Append(p.Key + "=\"" + p.Value + "\"");
                }
            }

            return "OAuth " + sb.ToString();
        }

        /// <summary>
        /// Extracts the token and secret from the response text.
        /// </summary>
        /// <param name="responseText">The response text.</param>
        /// <returns></returns>
        private IEnumerable<KeyValuePair<string, string>> ExtractTokenInfo(string responseText)
        {
            // Returns null, not an empty sequence, so callers that query the result right away
            // throw on an empty reply.
            if (String.IsNullOrEmpty(responseText))
                return null;

            var str = responseText.Split('&');

            // Parses a form-encoded reply such as "oauth_token=abc&oauth_token_secret=def" into
            // decoded pairs and drops any piece that does not have exactly one '='.
            return str
                .Select(pair => new { pair, bits = pair.Split('=') })
                .Where(a => a.bits.Length == 2)
                .Select(a => new KeyValuePair<string, string>(a.bits[0], HttpUtility.UrlDecode(a.bits[1])))
                .ToArray();
        }
		
        private void BrowserNavigated(object sender, NavigationEventArgs e)
        {
            var browser = sender as WebBrowser;
            // AbsoluteUri includes any query string, so only a load of the bare authorize address
            // matches. The comparison is against the lowercase constant.
            if (e.Uri.AbsoluteUri.ToLower() == AuthorizeUrl)
            {
                browser.LoadCompleted -= BrowserNavigated;
                var html = browser.SaveToString();
                // The PIN is taken from the first <code> element holding only letters, digits or
                // underscores.
                var regex = new Regex(@"<code>(?<pin>[A-Za-z0-9_]+)</code>", RegexOptions.IgnoreCase);
                var m = regex.Match(html);
                if (m.Length > 0)
                {
                    var g = m.Groups["pin"];
                    if (g.Length > 0)
                    {
                        pin = g.Captures[0].Value;
                        if ( !String.IsNullOrEmpty(pin))
                        {
                            // Runs synchronously up to CreateRequest, which copies pin into the
                            // request parameters before pin is cleared below.
                            RetrieveAccessToken();
                        }
                    }
                }
                if (String.IsNullOrEmpty(pin))
                {
                    // A matching page with no PIN is reported as a failed sign-in with no
                    // exception, and the request token is dropped.
                    Profile = null;
                    CompleteAuthentication(false, null);
                }
                // Cleared so that later requests, such as Post, do not carry an oauth_verifier.
                pin = null;
            }
        }

        public void RetrieveAccessToken()
        {
            // Signed with the request token and secret stored by Authenticate, plus the PIN as
            // oauth_verifier.
            var request = CreateRequest("POST", AccessUrl);

			request.BeginGetResponse((result) =>
														   {
															   try
															   {
                                                                   var r = result.AsyncState as HttpWebRequest;

                                                                   if (r == null)
                                                                       throw new ArgumentNullException("result", "Request is null");

                                                                   using (var response = r.EndGetResponse(result))
                                                                   using (var responseStream = response.GetResponseStream())
                                                                   {
                                                                       using (StreamReader responseReader = new StreamReader(responseStream))
                                                                       {
                                                                           String responseText = responseReader.ReadToEnd();
                                                                           var parts = ExtractTokenInfo(responseText);
                                                                           // The reply carries the long-lived token and secret
                                                                           // along with the account's numeric id and screen
                                                                           // name.
                                                                           var profile = new BaseProfile()
                                                                                                            {
                                                                                                                AccessToken = parts.Where(kvp => kvp.Key == OAuthTokenKey).Select(kvp => kvp.Value).FirstOrDefault(),
                                                                                                                RefreshToken = parts.Where(kvp => kvp.Key == OAuthTokenSecretKey).Select(kvp => kvp.Value).FirstOrDefault(),
                                                                                                                Id = parts.Where(kvp => kvp.Key == "user_id").Select(kvp => kvp.Value).FirstOrDefault(),
                                                                                                                DisplayName = parts.Where(kvp => kvp.Key == "screen_name").Select(kvp => kvp.Value).FirstOrDefault()
                                                                                                            };
                                                                           // The profile is saved before listeners are told, so
                                                                           // a handler that creates a new instance will load
                                                                           // the new tokens.
                                                                           TwitterSettings.Instance.Profile = profile;
                                                                           Profile = profile;
                                                                           CompleteAuthentication(true, null);
                                                                       }
                                                                   }
                                                               }
															   catch (Exception e)
															   {
															       Profile = null;
															       CompleteAuthentication(false, e);
															   }
														   }, request);
        }

        public override void Post(string message)
        {
            var parms = new Dictionary<string, string>();
            // The message is encoded once here for the body. GenerateSignatureBase encodes the
            // body again as part of the parameter string. For example, "hi there" becomes
            // "status=hi%20there".
            var body = "status=" + UrlEncode(message);
            // Stored under post_body so the body is signed. It stays out of the header because the
            // key does not start with "oauth_".
            parms[OAuthPostBodyKey] = body;
            var url = "https://api.twitter.com/1/statuses/update.json";
            var request = CreateRequest("POST", url, parms);
            // The body must be written to the request stream before the response is requested, so
            // the response call is nested inside this callback.
            request.BeginGetRequestStream((reqresult) =>
                                               {
                                                   var req = reqresult.AsyncState as HttpWebRequest;
                                                   try
                                                   {
                                                       using (var reqStream = req.EndGetRequestStream(reqresult))
                                                       {
                                                           using (StreamWriter rr = new StreamWriter(reqStream))
                                                           {
                                                               rr.Write(body);
                                                           }
                                                       }
                                                   }
                                                   catch (Exception ex)
                                                   {
                                                       CompletePost(false, ex);
                                                       return;
                                                   }
                                                   req.BeginGetResponse((result) =>
                                                                            {
                                                                                try
                                                                                {
                                                                                    var r = result.AsyncState as HttpWebRequest;

                                                                                    if (r == null)
                                                                                        throw new ArgumentNullException("result", "Request parameter is null");

                                                                                    using (var response = r.EndGetResponse(result))
                                                                                    using (var responseStream = response.GetResponseStream())
                                                                                    {
                                                                                        using (StreamReader responseReader = new StreamReader(responseStream))
                                                                                        {
                                                                                            // The reply body is read but ignored. Success means
                                                                                            // only that the request finished without an
                                                                                            // exception.
                                                                                            responseReader.ReadToEnd();
                                                                                            CompletePost(true);
                                                                                        }
                                                                                    }
                                                                                }
                                                                                catch (Exception e)
                                                                                {
                                                                                    CompletePost(false, e);
                                                                                }
                                                                            }, req);

                                               }, request);
        }

        #region Implementation of ApplicationSettings

        private class TwitterSettings : ApplicationSettings
        {
            /// <summary>
            /// Storage key for the saved profile in application settings.
            /// </summary>
            private const string ProfileKey = "Twitter_Profile";

            public ISocialProfile Profile
            {
                // Reads and writes go straight through RetrieveSetting and WriteSetting, with no
                // cached copy in this class.
                get { return RetrieveSetting<ISocialProfile>(ProfileKey); }
                set { WriteSetting(ProfileKey, value); }
            }

            /// <summary>
            /// Single shared instance used by every Twitter object, so all of them see the same
            /// stored profile.
            /// </summary>
            public static readonly TwitterSettings Instance = new TwitterSettings();
        }

        #endregion
    }
}
