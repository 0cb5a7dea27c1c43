/*
 * Signs a user in to the photo service through an embedded browser and keeps the resulting
 * credentials. Authenticate opens the sign-in page. BrowserNavigated scrapes a short code from the
 * service's auth page. RetrieveAuthenticationToken swaps that code for a token using an MD5-signed
 * call, and RetrieveAccessToken swaps the token for an OAuth token and secret. RetrieveProfile
 * then makes an HMAC-SHA1 signed call to learn the user's id and name. Each step starts the next
 * one from its response callback and hands data on through the miniToken, token and tokenSecret
 * fields. The finished profile goes both to the Profile property and to FlickrSettings, which
 * Disconnect clears.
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
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using DalsaBex.Social.BaseClasses;

namespace DalsaBex.Social.Implementations
{
    public class Flickr : BaseSocial
    {
        #region OAuth constants

        /// <summary>
        /// Shared by every instance; GenerateNonce draws all its values from this one generator.
        /// </summary>
        private static readonly Random Random = new Random();
        /// <summary>
        /// Characters that UrlEncode always turns into %XX after Uri.EscapeDataString has run,
        /// whether or not that call escaped them already.
        /// </summary>
        private static readonly string[] UriRfc3986CharsToEscape = new[] { "!", "*", "'", "(", ")" };
        private static readonly char[] HexUpperChars = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
        /// <summary>
        /// Compared against the lower-cased address of each loaded page; an exact match means
        /// sign-in has reached the page that carries the short code.
        /// </summary>
        private const string RedirectUrl = "http://www.flickr.com/services/auth/";
        /// <summary>
        /// Method name and keys for the MD5-signed exchange done in RetrieveAuthenticationToken;
        /// api_sig carries that signature.
        /// </summary>
        private const string Flickr_GetFullToken = "flickr.auth.getFullToken";
        private const string MethodKey = "method";
        private const string ApiKeyKey = "api_key";
        private const string MiniTokenKey = "mini_token";
        private const string ApiSignatureKey = "api_sig";

        private const string Flickr_GetAccessToken = "flickr.auth.oauth.getAccessToken";
        private const string AuthenticationTokenKey = "auth_token";

        private const string Flickr_TestLogin = "flickr.test.login";

        /// <summary>
        /// Sent with the profile request so the reply is bare JSON that DataContractJsonSerializer
        /// can read directly.
        /// </summary>
        private const string NoJsonCallBackKey = "nojsoncallback";
        private const string FormatKey = "format";
        private const string NoCallBack = "1";
        private const string JsonResponseFormat = "json";
        // OAuth constants
        private const String OAuthConsumerKeyKey = "oauth_consumer_key";
        private const String OAuthVersionKey = "oauth_version";
        private const String OAuthSignatureMethodKey = "oauth_signature_method";
        private const String OAuthSignatureKey = "oauth_signature";
        private const String OAuthTimestampKey = "oauth_timestamp";
        private const String OAuthNonceKey = "oauth_nonce";
        private const String OAuthTokenKey = "oauth_token";
        private const String OAuthTokenSecretKey = "oauth_token_secret";
        private const String OAuthVerifierKey = "oauth_verifier";
        /// <summary>
        /// If this key is present, its value is appended raw to the end of the signature base
        /// rather than sorted with the other parameters.
        /// </summary>
        private const String OAuthPostBodyKey = "post_body";
        private const String OAuthVersion = "1.0";
        private const String Hmacsha1SignatureType = "HMAC-SHA1";

        #endregion

        /// <summary>
        /// Each instance starts from the profile saved in settings, so a restarted app stays
        /// authenticated until Disconnect is called.
        /// </summary>
        public Flickr()
        {
            //Always use the current profile,
            Profile = FlickrSettings.Instance.Profile;
        }
        public override string Network { get { return "Flickr"; } }

        /// <summary>
        /// Disconnect from the network and wipe out information about the current profile
        /// </summary>
        public override void Disconnect()
        {
            base.Disconnect();
            // With the stored profile cleared, any instance created afterwards starts with Profile
            // null and IsAuthenticated false.
            FlickrSettings.Instance.Profile = null;
        }
        
        /// <summary>
        /// Returns true if authenticated
        /// </summary>
        public override bool IsAuthenticated
        {
            // A profile whose access token is null, empty or whitespace counts as signed out.
            get { return Profile != null && !string.IsNullOrWhiteSpace(Profile.AccessToken); }
        }

        /// <summary>
        /// Authenticate with the sharing network using the given browser control
        /// </summary>
        /// <param name="browser"></param>
        public override void Authenticate(WebBrowser browser)
        {
            // Scripts are turned off before the guard below, so even an ignored call leaves the
            // browser with scripting disabled.
            browser.IsScriptEnabled = false;

            // isAuthenticating is swapped from 0 to 1 atomically; if it was already 1, a sign-in
            // is in progress and this call neither subscribes nor navigates.
            if (Interlocked.CompareExchange(ref isAuthenticating, 1, 0) == 1)
                return; //Already authenticating - Ignore this call

            // The handler runs after every completed page load; AdditionalParameter is used as the
            // start address of sign-in.
            browser.LoadCompleted += BrowserNavigated;
            browser.Navigate(new Uri(AdditionalParameter));
        }

        /// <summary>
        /// Callback invoked when the browser navigates to a new location.
        /// This is used to determine when the authentication process has redirected to the "success" URL
        /// so that we can get the request token and continue the authentication process.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BrowserNavigated(object sender, NavigationEventArgs e)
        {
            // Lower-casing makes the match against RedirectUrl case-insensitive, but the match
            // must still be exact: any query string or fragment on the address makes it fail and
            // the page is ignored.
            String url = e.Uri.AbsoluteUri.ToLower();
            if (url == RedirectUrl)
            {
                var webBrowser = sender as WebBrowser;

                // A blank page returns early without reporting success or failure and without
                // clearing miniToken, leaving the outcome to a later page load.
                var webpageText = webBrowser.SaveToString();
                if (string.IsNullOrWhiteSpace(webpageText))
                    return;
                var goodResponse = false;

                // Extract the mini_token
                var miniTokenMatch = new Regex(@"(?<minitoken>[A-Za-z0-9-]+)</span>",
                    RegexOptions.IgnoreCase).Match(webpageText);
                // The pattern takes the first run of letters, digits and hyphens that ends right
                // at a closing span tag; for '<span>123-456-789</span>' the captured code is
                // 123-456-789.
                if (miniTokenMatch.Length > 0)
                {
                    var minitokenGroup = miniTokenMatch.Groups["minitoken"];
                    if (minitokenGroup.Length > 0)
                    {
                        miniToken = minitokenGroup.Captures[0].Value;
                        if (!string.IsNullOrEmpty(miniToken))
                        {
                            // This only starts the first request; its response is handled later on
                            // a callback, so goodResponse records that the chain began, not that
                            // it succeeded.
                            RetrieveAuthenticationToken();
                            goodResponse = true;
                        }

                    }
                }
                // Reached when no code was found on the page, which is reported as the user
                // refusing access.
                if (goodResponse == false)
                {
                    CompleteAuthentication(false, new Exception("Authorization denied by user"));
                }

                // Cleared only after RetrieveAuthenticationToken has already copied the code into
                // its request URL, which it does before returning.
                miniToken = null;
            }
        }

        /// <summary>
        /// Exchange the mini-token string for an authentication token
        /// </summary>
        private void RetrieveAuthenticationToken()
        {

            Dictionary<string, string> requestParameters = new Dictionary<string, string>();

            requestParameters[MethodKey] = Flickr_GetFullToken;
            requestParameters[ApiKeyKey] = ApiKey;
            requestParameters[MiniTokenKey] = miniToken;
            // The right-hand side runs before api_sig is stored, so the signature covers only
            // method, api_key and mini_token.
            requestParameters[ApiSignatureKey] = GenerateSignature(requestParameters);
            // Values are joined without escaping; the scraped code holds only letters, digits and
            // hyphens, as the pattern above requires.
            var queryString = BuildParameterString(requestParameters);

            string url = "https://api.flickr.com/services/rest/?" + queryString;

            // Perform the signed request, retrieving the AuthenticationToken 
            HttpWebRequest request = WebRequest.CreateHttp(url);
            // The request object travels as AsyncState so the callback can finish it with
            // EndGetResponse.
            request.BeginGetResponse(result =>
            {
                HttpWebRequest associatedRequest = result.AsyncState as HttpWebRequest;
                try
                {
                    using (WebResponse resp = associatedRequest.EndGetResponse(result))
                    {
                        using (Stream stream = resp.GetResponseStream())
                        {
                            XElement responseElement = XElement.Load(stream);

                            // The text of the first token element, or null if there is none, is passed
                            // straight on to the next exchange.
                            string authenticationToken = responseElement.Descendants("token").Select(x => x.Value).FirstOrDefault();

                            RetrieveAccessToken(authenticationToken);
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
        /// Builds the legacy API signature by sorting parameters by key, then value, and writing
        /// each key followed by its value after the API secret, then hashing the text with
        /// MD5Core.GetHashString. For secret S with method=m and api_key=k, the hashed text is
        /// Sapi_keykmethodm.
        /// </summary>
        private string GenerateSignature(IDictionary<string, string> queryParameters)
        {

            var sortParameters = new List<KeyValuePair<string, string>>(queryParameters);
            sortParameters.Sort((kvp1, kvp2) =>
            {
                return kvp1.Key != kvp2.Key ? string.Compare(kvp1.Key, kvp2.Key) : string.Compare(kvp1.Value, kvp2.Value);
            });

            var toHash = new StringBuilder(ApiSecret);
            foreach (KeyValuePair<string, string> param in sortParameters)
            {
                toHash.Append(param.Key + param.Value);
            }
            return MD5Core.GetHashString(toHash.ToString());
        }
        /// <summary>
        /// Construct the query string using the specified parameters
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        static string BuildParameterString(IEnumerable<KeyValuePair<string, string>> parameters)
        {
            // Joins pairs as key=value separated by '&' in the order given, with no escaping;
            // callers sort or encode beforehand as they need.
            var parms = new StringBuilder();
            foreach (KeyValuePair<string, string> kvp in parameters)
            {
                if (parms.Length > 0)
                    parms.Append('&');
                parms.AppendFormat("{0}={1}", kvp.Key, kvp.Value);
            }
            return parms.ToString();
        }

        /// <summary>
        /// Exchange the authentication token for an access token, token and token secret.
        /// These are used in subsequent calls to the api methods.
        /// </summary>
        /// <param name="authenticationToken"></param>
        private void RetrieveAccessToken(string authenticationToken)
        {
            // Same signing scheme as RetrieveAuthenticationToken, with auth_token in place of
            // mini_token.
            Dictionary<string, string> requestParameters = new Dictionary<string, string>();

            requestParameters[MethodKey] = Flickr_GetAccessToken;
            requestParameters[ApiKeyKey] = ApiKey;
            requestParameters[AuthenticationTokenKey] = authenticationToken;
            requestParameters[ApiSignatureKey] = GenerateSignature(requestParameters);
            var queryString = BuildParameterString(requestParameters);

            string url = "https://api.flickr.com/services/rest/?" + queryString;

            // Perform the signed request, retrieving the access token
            HttpWebRequest request = WebRequest.CreateHttp(url);
            request.BeginGetResponse(result =>
            {
                HttpWebRequest associatedRequest = result.AsyncState as HttpWebRequest;
                try
                {
                    using (WebResponse resp = associatedRequest.EndGetResponse(result))
                    {
                        using (Stream stream = resp.GetResponseStream())
                        {
                            XElement responseElement = XElement.Load(stream);
                            // Parse the response to extract the oauth_token and oauth_token_secret (which should be saved for future use)
                            var accessToken = responseElement.Descendants("access_token").FirstOrDefault();

                            // These fields must be set before RetrieveProfile runs, because
                            // CreateRequest reads them to add oauth_token and to build the signing
                            // key.
                            token = accessToken.Attribute(OAuthTokenKey).Value;
                            tokenSecret = accessToken.Attribute(OAuthTokenSecretKey).Value;
                            // Retrieve the user's profile
                            RetrieveProfile();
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
        /// Retrieve the user's profile and complete the authentication process.
        /// </summary>
        private void RetrieveProfile()
        {
            Dictionary<string, string> requestParameters = new Dictionary<string, string>();

            // These three are the only custom parameters; CreateRequest and GenerateSignature add
            // the token and the OAuth fields.
            requestParameters[NoJsonCallBackKey] = NoCallBack;
            requestParameters[FormatKey] = JsonResponseFormat;
            requestParameters[MethodKey] = Flickr_TestLogin;

            string uri = "https://api.flickr.com/services/rest";

            // Perform the signed request, retrieving the login user profile 
            var request = CreateRequest("GET", uri, requestParameters);
            // Any failure inside this callback, such as a bad JSON body or a missing user, lands
            // in the catch and is reported as a failed sign-in.
            request.BeginGetResponse(result =>
            {
                try
                {
                    HttpWebRequest associatedRequest = result.AsyncState as HttpWebRequest;
                    if (associatedRequest == null)
                        throw new ArgumentNullException("result", "Request parameter is null");

                    using (WebResponse resp = associatedRequest.EndGetResponse(result))
                    {
                        using (Stream stream = resp.GetResponseStream())
                        {
                            // Perform the de-serialization from the stream
                            DataContractJsonSerializer s = new DataContractJsonSerializer(typeof(FlickrLoginResponse));
                            // The JSON reply nests the id and name under user, matching the
                            // FlickrLoginResponse classes.
                            FlickrLoginResponse flickrLoginResponse = s.ReadObject(stream) as FlickrLoginResponse;

                            //Save the profile
                            var profile = new BaseProfile
                            {
                                Id = flickrLoginResponse.User.Id,
                                DisplayName = flickrLoginResponse.User.Username.Name,
                                AccessToken = token,
                                RefreshToken = tokenSecret,
                                LastRefreshed = DateTime.Now
                            };
                            
                            // The token secret is kept in RefreshToken; the instance and the
                            // settings store both receive the same profile object.
                            Profile = profile;
                            FlickrSettings.Instance.Profile = profile;

                            // Success is reported only after both stores hold the profile, so
                            // IsAuthenticated is already true at that point.
                            CompleteAuthentication(true, null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CompleteAuthentication(false, new Exception("Unable to access profile", ex));
                }
            }, request);
        }

        /// <summary>
        /// Builds a signed request. GenerateSignature adds the OAuth fields to requestParameters,
        /// and the encoded signature is added after them. Every parameter then goes into the query
        /// string, and the oauth_ ones also go into the Authorization header. The dictionary passed
        /// in is changed in place.
        /// </summary>
        private WebRequest CreateRequest(string httpMethod, string requestUrl, IDictionary<string, string> requestParameters = null)
        {
            // Ensure we have something to work with
            if (requestParameters == null)
                requestParameters = new Dictionary<string, string>();

            // Add in the token
            string secret = "";
            // With a token present, the signing key gets its secret; without one, the key ends in
            // '&'.
            if (!String.IsNullOrEmpty(token))
            {
                requestParameters[OAuthTokenKey] = token;
                secret = tokenSecret;
            }

            // pin starts empty, so a verifier is sent only if it has been given a value.
            if (!String.IsNullOrEmpty(pin))
            {
                requestParameters[OAuthVerifierKey] = pin;
            }

            // Parse out the URL parameters
            Uri uri = new Uri(requestUrl);
            string normalizedUrl = requestUrl;
            if (!String.IsNullOrEmpty(uri.Query))
            {
                // The query is cut from the address for signing; its pairs are passed separately
                // so GenerateSignatureBase can sort them with the rest.
                normalizedUrl = requestUrl.Replace(uri.Query, "");
            }

            // Construct the signature
            string signature = GenerateSignature(httpMethod, normalizedUrl, uri.Query, requestParameters, secret);
            // The Base64 signature is percent-encoded here because this stored value is written
            // as-is into both the query string and the header.
            requestParameters[OAuthSignatureKey] = UrlEncode(signature);

            // Construct the query

            StringBuilder result = new StringBuilder();
            // uri.Query, when present, already starts with '?', so new pairs follow it after '&';
            // GenerateSignature has just added entries, so the builder is never empty when its
            // first character is checked.
            result.Append(uri.Query);

            foreach (KeyValuePair<string, string> param in requestParameters)
            {
                if (result.Length > 0)
                {
                    result.Append("&");
                }
                result.Append(string.Format("{0}={1}", param.Key, param.Value));
            }

            // Add the ? if necessary
            if (result[0] != '?')
                result.Insert(0, "?");

            // Create the web request
            string url = normalizedUrl + result;

            HttpWebRequest webRequest = WebRequest.CreateHttp(url);
            webRequest.Method = httpMethod;
            webRequest.Headers[HttpRequestHeader.Authorization] = GenerateAuthorizationHeader(requestParameters);
            return webRequest;
        }


        /// <summary>
        /// Generate an OAuth signature from the HTTP method, base URL and request parameters. 
        /// </summary>
        /// <param name="httpMethod"></param>
        /// <param name="normalizedUrl"></param>
        /// <param name="requestParameters"></param>
        /// <returns></returns>
        public string GenerateSignature(string httpMethod, string normalizedUrl, string queryString, IDictionary<string, string> requestParameters, string secret = null)
        {
            // Add required request parameters
            requestParameters["oauth_callback"] = "oob";
            // These entries are written into the caller's dictionary, so they are later sent in
            // the query and the header too; each call draws a fresh nonce and timestamp.
            requestParameters[OAuthConsumerKeyKey] = ApiKey;
            requestParameters[OAuthVersionKey] = OAuthVersion;
            requestParameters[OAuthNonceKey] = GenerateNonce();
            requestParameters[OAuthTimestampKey] = GenerateTimeStamp();
            requestParameters[OAuthSignatureMethodKey] = Hmacsha1SignatureType;

            // Generate the signature
            string signatureBase = GenerateSignatureBase(httpMethod, normalizedUrl, queryString, requestParameters);
            HMACSHA1 hmacsha1 = new HMACSHA1();
            // The key is the encoded consumer secret, '&', then the encoded token secret; with no
            // token secret it is 'S&' for consumer secret S.
            string key = String.Format("{0}&{1}", UrlEncode(ApiSecret), string.IsNullOrEmpty(secret) ? "" : UrlEncode(secret));

            hmacsha1.Key = Encoding.UTF8.GetBytes(key);
            // Returns the HMAC-SHA1 digest of the UTF-8 signature base, as Base64.
            return ComputeHash(signatureBase, hmacsha1);
        }

        /// <summary>
        /// Generate a (hopefully) unique value for calling OAuth endpoints
        /// </summary>
        /// <returns></returns>
        public static string GenerateNonce()
        {

            // Random.Next excludes its upper bound, so nonces run from 123400 to 9999998; nothing
            // checks them for repeats.
            return Random.Next(123400, 9999999).ToString();
        }
        /// <summary>
        /// Whole seconds since the Unix epoch in UTC; Convert.ToInt64 rounds any fraction to the
        /// nearest second.
        /// </summary>
        public static string GenerateTimeStamp()
        {
            // Default implementation of UNIX time of the current UTC time
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return Convert.ToInt64(ts.TotalSeconds).ToString();
        }
        /// <summary>
        /// Builds the OAuth signature base in the form METHOD&amp;encoded URL&amp;encoded parameter
        /// string, for example GET&amp;&lt;encoded address&gt;&amp;&lt;encoded sorted pairs&gt;.
        /// </summary>
        public static string GenerateSignatureBase(string httpMethod, string normalizedUrl, string queryString, IDictionary<string, string> requestParameters)
        {
            // Start with any query parameters included in the URL
            List<KeyValuePair<string, string>> sortable = new List<KeyValuePair<string, string>>(GetQueryParameters(queryString));

            // Add in the OAuth
            sortable.Add(new KeyValuePair<string, string>(OAuthVersionKey, requestParameters[OAuthVersionKey]));
            sortable.Add(new KeyValuePair<string, string>(OAuthNonceKey, requestParameters[OAuthNonceKey]));
            sortable.Add(new KeyValuePair<string, string>(OAuthTimestampKey, requestParameters[OAuthTimestampKey]));
            sortable.Add(new KeyValuePair<string, string>(OAuthSignatureMethodKey, requestParameters[OAuthSignatureMethodKey]));
            sortable.Add(new KeyValuePair<string, string>(OAuthConsumerKeyKey, requestParameters[OAuthConsumerKeyKey]));
            // These six keys must already be in requestParameters, as GenerateSignature ensures;
            // if one is missing, the indexer lookup throws.
            sortable.Add(new KeyValuePair<string, string>("oauth_callback", requestParameters["oauth_callback"]));

            // parameters and sortable are the same list, so everything below adds to one
            // collection.
            List<KeyValuePair<string, string>> parameters = sortable;
            if (requestParameters.ContainsKey(OAuthVerifierKey))
                parameters.Add(new KeyValuePair<string, string>(OAuthVerifierKey, requestParameters[OAuthVerifierKey]));

            if (requestParameters.ContainsKey(OAuthTokenKey))
                parameters.Add(new KeyValuePair<string, string>(OAuthTokenKey, requestParameters[OAuthTokenKey]));

            // Add in the custom parameters
            foreach (KeyValuePair<string, string> param in requestParameters)
            {
                // oauth_ keys are skipped because the needed ones were added explicitly above,
                // which keeps oauth_signature and any other oauth_ entry out of the base;
                // post_body is handled below.
                if (!param.Key.StartsWith("oauth_") && param.Key != OAuthPostBodyKey)
                {
                    parameters.Add(param);
                }
            }

            // Sort by key then value 
            parameters.Sort((kvp1, kvp2) =>
            {
                // Sorting by key, then value, gives duplicate keys from the URL query a fixed
                // order.
                return kvp1.Key != kvp2.Key ? string.Compare(kvp1.Key, kvp2.Key) : string.Compare(kvp1.Value, kvp2.Value);
            });

            // Build the signature string
            string parameterString = BuildParameterString(parameters);
            // post_body is appended after the sorted list, unsorted and not escaped before the
            // outer encoding.
            if (requestParameters.ContainsKey(OAuthPostBodyKey))
            {
                parameterString = parameterString + "&" + requestParameters[OAuthPostBodyKey];
            }

            StringBuilder baseString = new StringBuilder();
            baseString.AppendFormat("{0}&", httpMethod);
            baseString.AppendFormat("{0}&", UrlEncode(normalizedUrl));
            // The whole parameter string is encoded once here, so its '=' and '&' appear as %3D
            // and %26 in the base.
            baseString.AppendFormat("{0}", UrlEncode(parameterString));

            return baseString.ToString();
        }

        #region Url related methods

        /// <summary>
        /// Splits a query such as '?a=1&amp;b=2' into (a,1) and (b,2); a piece with no '=' or with
        /// more than one is dropped, and null or empty input gives an empty list. Values are not
        /// decoded.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> GetQueryParameters(string queryString)
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            if (string.IsNullOrEmpty(queryString))
            {
                return result;
            }

            // Trim removes '?' from both ends, not only the leading one.
            queryString = queryString.Trim('?');
            var pairs = queryString.Split('&');

            return pairs
                .Select(pair => new { pair, bits = pair.Split('=') })
                .Where(a => a.bits.Length == 2)
                .Select(a => new KeyValuePair<string, string>(a.bits[0], a.bits[1])).ToArray();
        }

        /// <summary>
        /// Percent-encodes with Uri.EscapeDataString, then forces the five characters in
        /// UriRfc3986CharsToEscape to %XX; for example 'a(b)' becomes 'a%28b%29'.
        /// </summary>
        public static string UrlEncode(string value)
        {
            var result = new StringBuilder(Uri.EscapeDataString(value));

            foreach (var c in UriRfc3986CharsToEscape)
            {
                result.Replace(c, HexEscape(c[0]));
            }

            return result.ToString();
        }

        /// <summary>
        /// Produces a three-character %XX escape from the low eight bits of the character; '!'
        /// gives %21.
        /// </summary>
        public static string HexEscape(char character)
        {
            char[] chArray = new char[3];
            int pos = 0;
            EscapeAsciiChar(character, chArray, ref pos);
            return new string(chArray);
        }

        private static void EscapeAsciiChar(char ch, char[] to, ref int pos)
        {
            to[pos++] = '%';
            // The high four bits of the low byte pick the first hex digit and the low four bits
            // pick the second, from the upper-case table.
            to[pos++] = HexUpperChars[(ch & 240) >> 4];
            to[pos++] = HexUpperChars[ch & 15];
        }

        #endregion

        #region Generation methods

        /// <summary>
        /// Hashes the UTF-8 bytes of data with whatever algorithm and key the caller prepared, and
        /// returns the result as Base64.
        /// </summary>
        private static string ComputeHash(string data, HashAlgorithm hashAlgorithm)
        {
            byte[] dataBuffer = System.Text.Encoding.UTF8.GetBytes(data);
            byte[] hashBytes = hashAlgorithm.ComputeHash(dataBuffer);
            return Convert.ToBase64String(hashBytes);
        }

        /// <summary>
        /// Collects every oauth_ entry as key="value", comma-separated, after 'OAuth '. Values are
        /// written as stored, so the encoding CreateRequest applied to the signature carries over;
        /// the order follows the dictionary's enumeration.
        /// </summary>
        public static string GenerateAuthorizationHeader(IDictionary<string, string> requestParameters)
        {
            StringBuilder header = new StringBuilder();
            foreach (KeyValuePair<string, string> param in requestParameters)
            {
                if (param.Key.StartsWith("oauth_"))
                {
                    if (header.Length > 0)
                    {
                        header.Append(",");
                    }
                    header.Append(param.Key + "=\"" + param.Value + "\"");
                }
            }

            return "OAuth " + header;
        }

        #endregion

        /// <summary>
        /// Parses a form-encoded token response, storing the oauth_token and oauth_token_secret values.
        /// </summary>
        /// <param name="responseText">The response text to tokenise</param>
        private IEnumerable<KeyValuePair<string, string>> ExtractTokenInfo(string responseText)
        {
            // Tokenise the response
            if (string.IsNullOrEmpty(responseText))
            {
                // Null or empty text returns null and leaves token and tokenSecret unchanged.
                return null;
            }

            var tokenStrings = responseText.Split('&');

            // Same pair rule as GetQueryParameters: a piece is kept only if splitting it on '='
            // gives exactly two parts.
            var tokenParameters = tokenStrings
                .Select(pair => new { pair, bits = pair.Split('=') })
                .Where(a => a.bits.Length == 2)
                .Select(a => new KeyValuePair<string, string>(a.bits[0], a.bits[1])).ToArray();

            // Both fields are overwritten even when their key is absent, becoming null in that
            // case.
            token = tokenParameters.Where(kvp => kvp.Key == OAuthTokenKey).Select(kvp => kvp.Value).FirstOrDefault();

            tokenSecret = tokenParameters.Where(kvp => kvp.Key == OAuthTokenSecretKey).Select(kvp => kvp.Value).FirstOrDefault();

            return tokenParameters;
        }

        /// <summary>
        /// An int rather than a bool so that Interlocked.CompareExchange can guard Authenticate
        /// with it.
        /// </summary>
        private int isAuthenticating;
        /// <summary>
        /// Empty string, so CreateRequest adds no verifier unless this is changed.
        /// </summary>
        private string pin = "";
        /// <summary>
        /// Holds the scraped code only between its capture and the start of the first exchange.
        /// </summary>
        private string miniToken;
        /// <summary>
        /// Set by RetrieveAccessToken and read by CreateRequest; together with tokenSecret these
        /// carry the OAuth credentials between the chained callbacks.
        /// </summary>
        private string token;
        private string tokenSecret;

        #region Json object model
        /// <summary>
        /// Shape of the login-test JSON reply: a user with an id and a username whose text sits
        /// under _content.
        /// </summary>
        [DataContract]
        public class FlickrLoginResponse
        {
            [DataMember(Name = "user")]
            public FlickrUser User { get; set; }

            [DataContract]
            public class FlickrUser
            {
                [DataMember(Name = "id")]
                public string Id { get; set; }
                [DataMember(Name = "username")]
                public FlickrUsername Username { get; set; }

                [DataContract]
                public class FlickrUsername
                {
                    [DataMember(Name = "_content")]
                    public string Name { get; set; }
                }


            }
        }
        #endregion

        /// <summary>
        /// Application settings that have their own type mapping on the device
        /// </summary>
        class FlickrSettings : ApplicationSettings
        {
            /// <summary>
            /// A single shared instance; every Flickr object reads and writes its profile through
            /// it.
            /// </summary>
            public static readonly FlickrSettings Instance = new FlickrSettings();

            private const string ProfileKey = "Flickr_Profile";

            /// <summary>
            /// Reads and writes the profile under ProfileKey through the base class; writing null,
            /// as Disconnect does, is how a saved profile is dropped.
            /// </summary>
            public ISocialProfile Profile
            {
                get { return RetrieveSetting<ISocialProfile>(ProfileKey); }
                set { WriteSetting(ProfileKey, value); }
            }
        }
    }
}
