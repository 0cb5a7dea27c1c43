/*
 * Links the app to a video account through a three-legged OAuth 1.0 sign-in shown in an embedded
 * browser. Authenticate signs a request-token call through CreateRequest, stores the returned
 * token and secret in fields and opens the authorisation page. BrowserNavigated spots the
 * authorised redirect and calls RetrieveAccessToken, which swaps those values for an access token;
 * RetrieveProfile then fetches the account id and user name as JSON. Each stage signs with the
 * token fields the previous stage left, so the order matters. Failures in a network callback end
 * in CompleteAuthentication(false, ex); success saves the profile to settings and reports true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Navigation;
using DalsaBex.Social.BaseClasses;
using Microsoft.Phone.Controls;

namespace DalsaBex.Social.Implementations
{
    public class YouTube : BaseSocial
    {
        /// <summary>
        /// Parameter names of OAuth 1.0; post_body is kept out of the sorted list and appended
        /// after it in GenerateSignatureBase.
        /// </summary>
        private const string OAuthConsumerKeyKey = "oauth_consumer_key";
        private const string OAuthVersionKey = "oauth_version";
        private const string OAuthSignatureMethodKey = "oauth_signature_method";
        private const string OAuthSignatureKey = "oauth_signature";
        private const string OAuthTimestampKey = "oauth_timestamp";
        private const string OAuthNonceKey = "oauth_nonce";
        private const string OAuthTokenKey = "oauth_token";
        private const string OAuthTokenSecretKey = "oauth_token_secret";
        private const string OAuthVerifierKey = "oauth_verifier";
        private const string OAuthPostBodyKey = "post_body";
        /// <summary>
        /// Request-token, authorisation and access-token endpoints, used in that order during
        /// sign-in.
        /// </summary>
        private const string RequestUrl = "https://www.google.com/accounts/OAuthGetRequestToken";
        private const string AuthorizeUrl = "https://www.google.com/accounts/OAuthAuthorizeToken";
        private const string AccessUrl = "https://www.google.com/accounts/OAuthGetAccessToken";
        private const string OAuthVersion = "1.0";
        private const string Hmacsha1SignatureType = "HMAC-SHA1";

        private static readonly Random Random = new Random();
        /// <summary>
        /// Characters that UrlEncode percent-encodes after Uri.EscapeDataString, so these five
        /// never appear raw in encoded values.
        /// </summary>
        private static readonly string[] UriRfc3986CharsToEscape = new[] { "!", "*", "'", "(", ")" };
        /// <summary>
        /// Upper-case hex digits indexed by a 4-bit nibble value, used by EscapeAsciiChar.
        /// </summary>
        private static readonly char[] HexUpperChars = new[] {
                                        '0', '1', '2', '3', '4', '5', '6', '7',
                                        '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};

        /// <summary>
        /// Sent as oauth_verifier only when non-empty; it starts empty.
        /// </summary>
        private string pin = "";
        /// <summary>
        /// Holds the request token after the first step and the access token after
        /// RetrieveAccessToken; once set, CreateRequest adds it to every request.
        /// </summary>
        private string token;
        /// <summary>
        /// Secret paired with token; it forms the second half of the HMAC key.
        /// </summary>
        private string tokenSecret;

        public YouTube()
        {
            // Loads any saved profile, so a connection from an earlier session can count as
            // authenticated without signing in again.
            Profile = YouTubeSettings.Instance.Profile;
        }

        public override bool IsAuthenticated
        {
            // A restored profile counts only if its access token is non-blank.
            get { return Profile != null && !string.IsNullOrWhiteSpace(Profile.AccessToken); }
        }

        public override string Network
        {
            get { return "YouTube"; }
        }

        public override void Disconnect()
        {
            base.Disconnect();
            // Removes the saved profile so a later instance starts unauthenticated.
            YouTubeSettings.Instance.Profile = null;
        }

        public override void Authenticate(WebBrowser browser)
        {
            browser.IsScriptEnabled = true;
            // The handler watches every navigation for the authorised redirect that starts the
            // access-token step.
            browser.Navigated += BrowserNavigated;

            // The scope value names the API the token is granted for; it is signed and sent like
            // any other parameter.
            var parameters = new Dictionary<string, string>
            {
                {"scope", "http://gdata.youtube.com"}
            };
            var request = CreateRequest("GET", RequestUrl, parameters);

            request.BeginGetResponse(result =>
            {
                try
                {
                    var httpWebRequest = result.AsyncState as HttpWebRequest;
                    if (httpWebRequest == null)
                        throw new ArgumentNullException("result", "Request parameter is null");

                    using (var response = httpWebRequest.EndGetResponse(result))
                    {
                        using (var stream = response.GetResponseStream())
                        {
                            using (var reader = new StreamReader(stream))
                            {
                                var responseText = reader.ReadToEnd();
                                // The body is form-encoded, e.g.
                                // oauth_token=abc&oauth_token_secret=xyz; this sets token and
                                // tokenSecret, which the authorise URL and later signing use.
                                ExtractTokenInfo(responseText);

                                var loginUrl = new Uri(AuthorizeUrl + "?oauth_token=" + token);

                                // BeginGetResponse callbacks run off the UI thread, so the
                                // navigation is marshalled back through the browser's Dispatcher.
                                browser.Dispatcher.BeginInvoke(() =>
                                {
                                    browser.Navigate(loginUrl);
                                });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the callback, including HTTP errors raised by EndGetResponse,
                    // ends sign-in with a failed result; exceptions thrown before BeginGetResponse
                    // returns reach the caller instead.
                    CompleteAuthentication(false, ex);
                }

            }, request);
        }

        /// <summary>
        /// Builds a signed request with all OAuth fields, caller parameters and the signature in
        /// the query string. It adds entries to the dictionary it is given, so a caller's
        /// dictionary is modified.
        /// </summary>
        private WebRequest CreateRequest(string httpMethod, string requestUrl, IDictionary<string, string> requestParameters = null)
        {
            if (requestParameters == null)
                requestParameters = new Dictionary<string, string>();

            var secret = "";
            // Once a token exists it is signed and sent, and its secret joins the signing key;
            // before that the key ends with an empty secret.
            if (!string.IsNullOrEmpty(token))
            {
                requestParameters[OAuthTokenKey] = token;
                secret = tokenSecret;
            }

            if (!string.IsNullOrEmpty(pin))
            {
                requestParameters[OAuthVerifierKey] = pin;
            }

            var uri = new Uri(requestUrl);
            // The signature base uses the URL without its query; the query's own pairs are folded
            // back in by GenerateSignatureBase.
            var normalizedUrl = requestUrl;
            // Remove query string if present
            if (!string.IsNullOrEmpty(uri.Query))
                normalizedUrl = requestUrl.Replace(uri.Query, "");

            //Make sure all necessary parameters have been entered including the oAuth query string parameters
            var signature = GenerateSignature(httpMethod, normalizedUrl, uri.Query, requestParameters, secret);

            // The Base64 signature can hold '+', '/' and '=', which must be escaped to survive in
            // a query string.
            requestParameters[OAuthSignatureKey] = UrlEncode(signature);

            var sb = new StringBuilder();

            // uri.Query is empty or starts with '?'; for a URL ending ?alt=json the builder starts
            // with ?alt=json and each pair follows after '&'.
            sb.Append(uri.Query);
            foreach (var kvp in requestParameters)
            {
                if (sb.Length > 0)
                    sb.Append("&");
                sb.Append(string.Format("{0}={1}", kvp.Key, kvp.Value));
            }

            // Without an original query the string starts with the first key, so '?' is added; the
            // builder is never empty because the signature entry is always present.
            if (sb[0] != '?')
            {
                sb.Insert(0, "?");
            }

            var webRequest = WebRequest.CreateHttp(normalizedUrl + sb.ToString());
            webRequest.Method = httpMethod;
            return webRequest;
        }

        /// <summary>
        /// Adds the five standard OAuth fields to requestParameters, with a new nonce and timestamp
        /// on each call, builds the signature base and returns its Base64 HMAC-SHA1. The key is the
        /// encoded consumer secret and token secret joined by '&amp;'; with no token secret it ends
        /// in a bare '&amp;', as on the first request-token call.
        /// </summary>
        public string GenerateSignature(string httpMethod, string normalizedUrl, string queryString, IDictionary<string, string> requestParameters, string secret = null)
        {
            requestParameters[OAuthConsumerKeyKey] = ApiKey;
            requestParameters[OAuthVersionKey] = OAuthVersion;
            requestParameters[OAuthNonceKey] = GenerateNonce();
            requestParameters[OAuthTimestampKey] = GenerateTimeStamp();
            requestParameters[OAuthSignatureMethodKey] = Hmacsha1SignatureType;

            //Perform OAuth single URL encoding and concatenate with the ampersand
            string signatureBase = GenerateSignatureBase(httpMethod, normalizedUrl, queryString, requestParameters);

            var hashAlgorithm = new HMACSHA1 { Key = Encoding.UTF8.GetBytes(string.Format("{0}&{1}", UrlEncode(ApiSecret), string.IsNullOrEmpty(secret) ? "" : UrlEncode(secret))) };

            // HMAC-SHA1 gives 20 bytes, so the result is 28 Base64 characters ending in one '='.
            return ComputeHash(signatureBase, hashAlgorithm);
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so values run from 123400 to 9999998.
        /// </summary>
        public static string GenerateNonce()
        {
            // This is just a simple implementation of a random number between 123400
            // and 9999999.  It is not guaranteed to be unique.
            return Random.Next(123400, 9999999).ToString();
        }

        public static string GenerateTimeStamp()
        {
            // Default implementation of UNIX time of the current UTC time
            var ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Convert.ToInt64 rounds the fractional seconds to the nearest whole number rather
            // than truncating.
            return System.Convert.ToInt64(ts.TotalSeconds).ToString();
        }
        
        /// <summary>
        /// Returns METHOD&amp;encoded URL&amp;encoded sorted parameter string. Query-string pairs
        /// are taken as already encoded, the OAuth fields are copied explicitly, and the other
        /// caller parameters are encoded here; the loop skips oauth_ keys, so oauth_signature never
        /// enters the base.
        /// </summary>
        public static string GenerateSignatureBase(string httpMethod, string normalizedUrl, string queryString, IDictionary<string, string> requestParameters)
        {
            var parameters = new List<KeyValuePair<string, string>>(GetQueryParameters(queryString));
            // GenerateSignature sets all five fields before calling; a dictionary lacking one
            // makes the indexer throw.
            parameters.Add(new KeyValuePair<string, string>(OAuthVersionKey, requestParameters[OAuthVersionKey]));
            parameters.Add(new KeyValuePair<string, string>(OAuthNonceKey, requestParameters[OAuthNonceKey]));
            parameters.Add(new KeyValuePair<string, string>(OAuthTimestampKey, requestParameters[OAuthTimestampKey]));
            parameters.Add(new KeyValuePair<string, string>(OAuthSignatureMethodKey,
                                                            requestParameters[OAuthSignatureMethodKey]));
            parameters.Add(new KeyValuePair<string, string>(OAuthConsumerKeyKey, requestParameters[OAuthConsumerKeyKey]));

            if (requestParameters.ContainsKey(OAuthVerifierKey))
                parameters.Add(new KeyValuePair<string,string>(OAuthVerifierKey, requestParameters[OAuthVerifierKey]));

            if (requestParameters.ContainsKey(OAuthTokenKey))
            {
                parameters.Add(new KeyValuePair<string, string>(OAuthTokenKey, requestParameters[OAuthTokenKey]));
            }

            foreach (var param in requestParameters)
            {
                if (param.Key.StartsWith("oauth_")) continue;
                if (param.Key == OAuthPostBodyKey) continue;
                parameters.Add(new KeyValuePair<string, string>(param.Key, UrlEncode(param.Value)));
            }

            // Sorting by key, then by value for repeated keys, gives one fixed order, e.g. alt,
            // oauth_consumer_key, oauth_nonce and so on.
            parameters.Sort((kvp1, kvp2) =>
                            kvp1.Key != kvp2.Key ? string.Compare(kvp1.Key, kvp2.Key) : string.Compare(kvp1.Value, kvp2.Value));

            var parameterString = BuildParameterString(parameters);
            // post_body is appended raw after the sorted pairs and is encoded with the rest below.
            if (requestParameters.ContainsKey(OAuthPostBodyKey))
                parameterString = parameterString + "&" + requestParameters[OAuthPostBodyKey];

            var sb = new StringBuilder();
            sb.AppendFormat("{0}&", httpMethod);
            sb.AppendFormat("{0}&", UrlEncode(normalizedUrl));
            // The whole parameter string is encoded once more, so alt=json&oauth_nonce=5 becomes
            // alt%3Djson%26oauth_nonce%3D5.
            sb.AppendFormat("{0}", UrlEncode(parameterString));

            return sb.ToString();
        }
        
        /// <summary>
        /// Splits a query string into pairs without decoding them; leading and trailing '?' are
        /// trimmed, and a segment with no '=' or more than one, such as flag or a=b=c, is dropped.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> GetQueryParameters(string queryString)
        {
            var parameters = new List<KeyValuePair<string, string>>();
            if (string.IsNullOrEmpty(queryString))
                return parameters;

            queryString = queryString.Trim(new[] {'?'});
            return queryString.Split('&')
                                  .Select(pair => new { pair, bits = pair.Split('=') })
                                  .Where(a => a.bits.Length == 2)
                                  .Select(a => new KeyValuePair<string, string>(a.bits[0], a.bits[1]))
                                  .ToArray();
        }

        /// <summary>
        /// Joins pairs as key=value separated by '&amp;' in the given order; nothing is encoded
        /// here.
        /// </summary>
        private static string BuildParameterString(IEnumerable<KeyValuePair<string, string>> parameters)
        {
            var sb = new StringBuilder();

            foreach (var p in parameters)
            {
                if (sb.Length > 0)
                {
                    sb.Append('&');
                }
                sb.AppendFormat("{0}={1}", p.Key, p.Value);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Escapes with Uri.EscapeDataString, then replaces any ! * ' ( ) left in the output with
        /// its %XX form, so a(b) becomes a%28b%29.
        /// </summary>
        public static string UrlEncode(string value)
        {
            var result = new StringBuilder(Uri.EscapeDataString(value));

            foreach (var symbol in UriRfc3986CharsToEscape)
                result.Replace(symbol, HexEscape(symbol[0]));
            return result.ToString();
        }

        /// <summary>
        /// Returns a three-character %XX string, e.g. '!' (0x21) gives %21.
        /// </summary>
        public static string HexEscape(char character)
        {
            var chars = new char[3];
            int pos = 0;
            EscapeAsciiChar(character, chars, ref pos);
            return new string(chars);
        }

        /// <summary>
        /// Writes '%' and two hex digits at pos and advances it by three; only the low 8 bits of ch
        /// are used, so it suits ASCII input only.
        /// </summary>
        private static void EscapeAsciiChar(char ch, char[] to, ref int pos)
        {
            to[pos++] = '%';
            to[pos++] = HexUpperChars[(ch & 240) >> 4];
            to[pos++] = HexUpperChars[(ch & 15)];
        }

        private static string ComputeHash(string data, HashAlgorithm hashAlgorithm)
        {
            byte[] dataBuffer = Encoding.UTF8.GetBytes(data);
            byte[] hashBytes = hashAlgorithm.ComputeHash(dataBuffer);

            return Convert.ToBase64String(hashBytes);
        }
        
        /// <summary>
        /// Parses a form-encoded token response and overwrites token and tokenSecret with the
        /// oauth_token and oauth_token_secret values, or null for an absent key. An empty response
        /// returns null and leaves both fields as they were. Values are stored URL-decoded.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> ExtractTokenInfo(string responseText)
        {
            if (string.IsNullOrEmpty(responseText))
                return null;

            var parameters = responseText.Split(new[] {'&'})
                                  .Select(pair => new { pair, bits = pair.Split('=') })
                                  .Where(a => a.bits.Length == 2)
                                  .Select(a => new KeyValuePair<string, string>(a.bits[0], HttpUtility.UrlDecode(a.bits[1])))
                                  .ToArray();
            token = parameters.Where(kvp => kvp.Key == OAuthTokenKey)
                              .Select(kvp => kvp.Value)
                              .FirstOrDefault();
            tokenSecret = parameters.Where(kvp => kvp.Key == OAuthTokenSecretKey)
                                    .Select(kvp => kvp.Value)
                                    .FirstOrDefault();

            return parameters;
        }

        private void BrowserNavigated(object sender, NavigationEventArgs e)
        {
            // The check ignores case; every other page change, such as the login form, is ignored.
            if (e.Uri.AbsoluteUri.ToLower().Contains("oauth_token_authorized"))
            {
                ((WebBrowser)sender).Navigated -= BrowserNavigated;
                RetrieveAccessToken();
            }
        }

        /// <summary>
        /// Exchanges the authorised request token for an access token. CreateRequest signs with the
        /// request token and secret still held in the fields, so this must follow Authenticate.
        /// </summary>
        public void RetrieveAccessToken()
        {
            var request = CreateRequest("GET", AccessUrl);

            request.BeginGetResponse(result =>
            {
                try
                {
                    var httpWebRequest = result.AsyncState as HttpWebRequest;
                    if (httpWebRequest == null)
                        throw new ArgumentNullException("result", "Request is null");

                    using (var response = httpWebRequest.EndGetResponse(result))
                    {
                        using (var stream = response.GetResponseStream())
                        {
                            using (var reader = new StreamReader(stream))
                            {
                                var responseText = reader.ReadToEnd();
                                // The access token and its secret now replace the request-token
                                // values.
                                ExtractTokenInfo(responseText);

                                RetrieveProfile();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CompleteAuthentication(false, ex);
                }
            }, request);
        }

        private void RetrieveProfile()
        {
            // Signed with the access token; the alt=json pair is sent and also goes into the
            // signature base.
            var request = CreateRequest("GET", "https://gdata.youtube.com/feeds/api/users/default?alt=json");

            request.BeginGetResponse(result =>
            {
                try
                {
                    var httpWebRequest = result.AsyncState as HttpWebRequest;
                    if (httpWebRequest == null)
                        throw new ArgumentNullException("result", "Request is null");

                    using (var response = httpWebRequest.EndGetResponse(result))
                    {
                        using (var stream = response.GetResponseStream())
                        {
                            // Expects JSON shaped like {entry:{id:{$t:...},
                            // yt$username:{$t:...}}}, as mapped by YouTubeProfileResponse.
                            var serializer = new DataContractJsonSerializer(typeof(YouTubeProfileResponse));

                            var profileResponse = serializer.ReadObject(stream) as YouTubeProfileResponse;
                            
                            // A missing entry, id or username throws NullReferenceException, which
                            // the catch turns into a failed sign-in. The token secret is kept in
                            // RefreshToken, and LastRefreshed uses local time.
                            var valueProfile = new BaseProfile
                                                   {
                                                       AccessToken = token,
                                                       RefreshToken = tokenSecret,
                                                       LastRefreshed = DateTime.Now,
                                                       Id = profileResponse.Entry.Id.Text,
                                                       DisplayName = profileResponse.Entry.Username.Text
                                                   };
                            // The profile is set on the instance and saved before success is
                            // reported.
                            Profile = valueProfile;

                            YouTubeSettings.Instance.Profile = valueProfile;

                            CompleteAuthentication(true, null);
                        }
                    }

                }
                catch (Exception ex)
                {
                    CompleteAuthentication(false, ex);
                }
            }, request);
        }
        
        /// <summary>
        /// Maps the response's entry, id, yt$username and $t keys onto C# properties.
        /// </summary>
        [DataContract]
        public class YouTubeProfileResponse
        {
            [DataMember(Name = "entry")]
            public YouTubeEntry Entry { get; set; }

            [DataContract]
            public class YouTubeEntry
            {
                [DataMember(Name="id")]
                public GoogleText Id { get; set; }

                [DataMember(Name = "yt$username")]
                public GoogleText Username { get; set; }

            }

            [DataContract]
            public class GoogleText
            {
                [DataMember(Name = "$t")]
                public string Text { get; set; }
            }
        }

        /// <summary>
        /// Singleton over application settings; the Profile getter reads the value stored under
        /// YouTube_Profile on each access, and the setter writes it.
        /// </summary>
        private class YouTubeSettings : ApplicationSettings
        {
            public static readonly YouTubeSettings Instance = new YouTubeSettings();

            private const string ProfileKey = "YouTube_Profile";

            public ISocialProfile Profile
            {
                get { return RetrieveSetting<ISocialProfile>(ProfileKey); }
                set { WriteSetting(ProfileKey, value); }
            }
        }
    }
}
