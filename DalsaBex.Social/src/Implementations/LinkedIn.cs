/*
 * Signs a user in to LinkedIn with OAuth 1.0 through an embedded browser and posts shares for
 * them. Authenticate gets a request token, holds it in Profile and opens the authorize page.
 * BrowserNavigated then scrapes the access code from the page that follows, and
 * RetrieveAccessToken trades it for an access token, saves it through LinkedInSettings and calls
 * RetrieveProfile, which reads the user's name and reports success. Every request is built by
 * CreateRequest, which reads Profile and pin, signs the OAuth fields with HMAC-SHA1 and sends them
 * in the Authorization header. Replies arrive on background callbacks and end in
 * CompleteAuthentication or CompletePost.
 */
namespace DalsaBex.Social.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Xml.Linq;
    using Microsoft.Phone.Controls;
    using DalsaBex.Social.BaseClasses;

    /// <summary>
    /// Each instance starts from the saved profile and keeps the current token pair in Profile,
    /// which the signing code reads on every request.
    /// </summary>
    public class LinkedIn : BaseSocial
    {
        private const string OAuthConsumerKeyKey = "oauth_consumer_key";
        private const string OAuthVersionKey = "oauth_version";
        private const string OAuthSignatureMethodKey = "oauth_signature_method";
        private const string OAuthSignatureKey = "oauth_signature";
        private const string OAuthTimestampKey = "oauth_timestamp";
        private const string OAuthNonceKey = "oauth_nonce";
        private const string OAuthTokenKey = "oauth_token";
        private const string OAuthTokenSecretKey = "oauth_token_secret";
        private const string OAuthVerifierKey = "oauth_verifier";
        /// <summary>
        /// Key for a pre-encoded body that GenerateSignatureBase appends to the signed parameters.
        /// CreateRequest never sets it, so only a caller passing its own dictionary to
        /// GenerateSignature gets a signed body.
        /// </summary>
        private const string OAuthPostBodyKey = "post_body";
        /// <summary>
        /// One cryptographic generator shared by all instances. GenerateNonce draws 8 bytes from it
        /// for each request.
        /// </summary>
        private static readonly RandomNumberGenerator NonceGenerator = new RNGCryptoServiceProvider();
        // this is to escape the following characters to satisfy linked-in's specific uri requirements --> "!", "*", "'", "(", ")"
        private static readonly string[] UriRfc3986CharsToEscape = new[] { "!", "*", "'", "(", ")" };
      
        /// <summary>
        /// The request-token, authorize and access-token addresses of the three-step OAuth flow,
        /// used in that order.
        /// </summary>
        private const string RequestUrl = "https://api.linkedin.com/uas/oauth/requestToken";
        private const string AuthorizeUrl = "https://www.linkedin.com/uas/oauth/authorize";
        private const string AccessUrl = "https://api.linkedin.com/uas/oauth/accessToken";
        /// <summary>
        /// BrowserNavigated compares the lowercased address of each loaded page against these two
        /// by prefix, so they must stay lowercase to match.
        /// </summary>
        private const string RedirectUrl = "https://www.linkedin.com/uas/oauth/authorize/submit";
        private const string ReauthenticateUrl = "https://www.linkedin.com/uas/oauth/authorize/oob";

        private const string OAuthVersion = "1.0";
        private const string Hmacsha1SignatureType = "HMAC-SHA1";


        /// <summary>
        /// Access code scraped from the page. CreateRequest adds it as oauth_verifier whenever it
        /// is non-empty, and BrowserNavigated clears it after the access-token request has been
        /// built.
        /// </summary>
        private string pin;

        // Setup the application settings -allows us to save the authentication status
        private class LinkedInSettings : ApplicationSettings
        {
            /// <summary>
            /// One shared settings object, so every instance reads and writes the same stored
            /// profile.
            /// </summary>
            public static readonly LinkedInSettings Instance = new LinkedInSettings();

            private const string ProfileKey = "LinkedIn_Profile";

            public ISocialProfile Profile
            {
                // Each read and write goes straight to the settings store, with no copy cached in
                // this class.
                get { return RetrieveSetting<ISocialProfile>(ProfileKey); }
                set { WriteSetting(ProfileKey, value); }
            }
        }

        public LinkedIn()
        {
            // Restores a profile saved by an earlier sign-in, so a restarted app counts as
            // authenticated without signing in again.
            Profile = LinkedInSettings.Instance.Profile;
        }

        public override bool IsAuthenticated
        {
            // This only checks that a token is present, so it is also true while Profile holds the
            // request token between Authenticate and RetrieveAccessToken.
            get { return Profile != null && !string.IsNullOrWhiteSpace(Profile.AccessToken); }
        }
        public override string Network
        {
            get { return "LinkedIn"; }
        }
        public override void Disconnect()
        {
            base.Disconnect();
            // Clears the stored profile too, so a new instance will not load the old tokens in its
            // constructor.
            LinkedInSettings.Instance.Profile = null;
        }

        public override void Authenticate(WebBrowser browser)
        {
            // The handler stays attached and checks every later page load. It acts only on the
            // pages that show the access code.
            browser.LoadCompleted += this.BrowserNavigated;
            // Profile is not cleared first, so if a profile is already loaded, its token and
            // secret are included when this request is signed.
            var request = CreateRequest("POST", RequestUrl);
            request.BeginGetResponse(result =>
                                         {
                                             try
                                             {
                                                 // The request is passed as the async state in the
                                                 // last argument of BeginGetResponse and read back
                                                 // here.
                                                 var httpWebRequest = result.AsyncState as HttpWebRequest;
                                                 if (httpWebRequest == null)
                                                 {
                                                     throw new ArgumentNullException("result", "Request parameter is null");
                                                 }
                                                 using (var response = httpWebRequest.EndGetResponse(result))
                                                 {
                                                     using (var dataStream = response.GetResponseStream())
                                                     {
                                                         using (var reader = new StreamReader(dataStream))
                                                         {
                                                             var responseFromServer = reader.ReadToEnd();
                                                             // Returns null for an empty reply. The Where calls
                                                             // below then throw, and the catch reports a failed
                                                             // sign-in.
                                                             var kvpResponse = ExtractTokenInfo(responseFromServer);
                                                             // The reply carries the temporary request token and
                                                             // its secret. They are stored in AccessToken and
                                                             // RefreshToken so that CreateRequest signs the
                                                             // access-token request with them.
                                                             var linkedInProfile = new BaseProfile()
                                                                                       {
                                                                                           AccessToken =
                                                                                               kvpResponse.Where(kvp => kvp.Key == OAuthTokenKey).Select(kvp => kvp.Value).
                                                                                               FirstOrDefault(),
                                                                                           RefreshToken =
                                                                                               kvpResponse.Where(kvp => kvp.Key == OAuthTokenSecretKey).Select(kvp => kvp.Value).
                                                                                               FirstOrDefault()
                                                                                       };

                                                             // This is held only in memory. The settings are
                                                             // written once the access token arrives.
                                                             Profile = linkedInProfile;
                                                             // With the token query attached, this address
                                                             // matches neither prefix in BrowserNavigated, so
                                                             // this first load is not scanned.
                                                             var loginUrl = new Uri(AuthorizeUrl + "?oauth_token=" + Profile.AccessToken);

                                                             // The callback runs on a background thread, and the
                                                             // WebBrowser control can only be driven from the UI
                                                             // thread.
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
                                                 CompleteAuthentication(false, ex);
                                             }
                                         }, request);
        }


        /// <param name="httpMethod">GET, POST, PUT, DELETE</param>
        /// <param name="requestUrl">protocol://base_url/path</param>
        private WebRequest CreateRequest(string httpMethod, string requestUrl)
        {
            // A new dictionary is made on every call, so post_body is never present in requests
            // built here.
            var requestParameters = new Dictionary<string, string>();
            // With no stored token this stays empty, and the HMAC key becomes the encoded consumer
            // secret followed by a bare "&".
            var secret = "";

            if (Profile != null && !string.IsNullOrEmpty(Profile.AccessToken))
            {
                requestParameters[OAuthTokenKey] = Profile.AccessToken;
                secret = Profile.RefreshToken;
            }
            if (!string.IsNullOrEmpty(pin))
            {
                requestParameters[OAuthVerifierKey] = pin;
            }

            var uri = new Uri(requestUrl);
            var normalizedUrl = requestUrl;

            //if we have a Querystring send it back.
            if (!string.IsNullOrEmpty(uri.Query))
            {
                // For example, "…/people/~?a=1" becomes "…/people/~", and "?a=1" goes to the
                // signature base only.
                normalizedUrl = requestUrl.Replace(uri.Query, "");
            }

            // GenerateSignature also writes the consumer key, version, nonce, timestamp and method
            // into requestParameters, so they end up in the header.
            var signature = GenerateSignature(httpMethod, normalizedUrl, uri.Query, requestParameters, secret);

            // The Base64 signature can contain '+', '/' and '=', and GenerateAuthorizationHeader
            // inserts values unchanged, so the signature is encoded here.
            requestParameters[OAuthSignatureKey] = UrlEncode(signature);

            // The request goes to the address without its query string, so any query pairs are
            // signed but not sent.
            var request = HttpWebRequest.CreateHttp(normalizedUrl);
            request.Method = httpMethod;
            request.Headers[HttpRequestHeader.Authorization] = GenerateAuthorizationHeader(requestParameters);
            return request;
        }

        /// <param name="httpMethod">GET, POST, PUT, DELETE</param>
        /// <param name="normalizedUrl">protocol://base_url/path</param>
        /// <param name="queryString">? Querystring - not sure included in example so just inlcuding more param</param>
        /// <param name="requestParameters">base requst parameters</param>
        /// <param name="secret">strictly used as the include for the signature includes no url encoding</param>
        public string GenerateSignature(string httpMethod, string normalizedUrl, string queryString, IDictionary<string, string> requestParameters, string secret = null)
        {
            // These writes change the caller's dictionary in place, so reusing a dictionary gets a
            // fresh nonce and timestamp.
            requestParameters[OAuthConsumerKeyKey] = ApiKey;
            requestParameters[OAuthVersionKey] = OAuthVersion;
            requestParameters[OAuthNonceKey] = GenerateNonce();
            requestParameters[OAuthTimestampKey] = GenerateTimeStamp();
            requestParameters[OAuthSignatureMethodKey] = Hmacsha1SignatureType;

            var signatureBase = GenerateSignatureBase(httpMethod, normalizedUrl, queryString, requestParameters);

            var hmacsha1 = new HMACSHA1();
            // With consumer secret "cs" and token secret "ts" the key is "cs&ts". Without a token
            // secret it is "cs&".
            var key = string.Format("{0}&{1}", UrlEncode(ApiSecret), string.IsNullOrEmpty(secret) ? "" : UrlEncode(secret));
            hmacsha1.Key = Encoding.UTF8.GetBytes(key);
            return ComputeHash(signatureBase, hmacsha1);
        }

        public static string GenerateNonce()
        {
            var bytes = new byte[8];
            NonceGenerator.GetBytes(bytes);
            // The eight random bytes are read as one unsigned 64-bit number, so the nonce is a
            // decimal string of up to 20 digits.
            return BitConverter.ToUInt64(bytes, 0).ToString();
        }

        public static string GenerateTimeStamp()
        {
            // Default implementation of UNIX time of the current UTC time
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Seconds since the Unix epoch in UTC. Convert.ToInt64 rounds the fractional seconds
            // to the nearest whole number rather than cutting them off.
            return Convert.ToInt64(ts.TotalSeconds).ToString();
        }

        public static string GenerateSignatureBase(string httpMethod, string normalizedUrl, string queryString, IDictionary<string, string> requestParameters)
        {
            // The indexer reads throw KeyNotFoundException unless GenerateSignature has already
            // set these five fields. Query pairs come in with their raw text, not decoded.
            var parameters = new List<KeyValuePair<string, string>>(GetQueryParameters(queryString))
                        {
                            new KeyValuePair<string, string>(OAuthVersionKey, requestParameters[OAuthVersionKey]),
                            new KeyValuePair<string, string>(OAuthNonceKey, requestParameters[OAuthNonceKey]),
                            new KeyValuePair<string, string>(OAuthTimestampKey, requestParameters[OAuthTimestampKey]),
                            new KeyValuePair<string, string>(OAuthSignatureMethodKey, requestParameters[OAuthSignatureMethodKey]),
                            new KeyValuePair<string, string>(OAuthConsumerKeyKey, requestParameters[OAuthConsumerKeyKey])
                        };


            // The verifier and token are signed only when CreateRequest has put them into the
            // dictionary.
            if (requestParameters.ContainsKey(OAuthVerifierKey))
            {
                parameters.Add(new KeyValuePair<string, string>(OAuthVerifierKey, requestParameters[OAuthVerifierKey]));
            }

            if (requestParameters.ContainsKey(OAuthTokenKey))
            {
                parameters.Add(new KeyValuePair<string, string>(OAuthTokenKey, requestParameters[OAuthTokenKey]));
            }

            // Linkedin insists that the parameters be sorted by key then by value
            parameters.Sort((kvp1, kvp2) => kvp1.Key != kvp2.Key ? string.Compare(kvp1.Key, kvp2.Key) : string.Compare(kvp1.Value, kvp2.Value));
            // Pairs are joined as "k=v" with '&' and are not encoded, so their values must already
            // be in encoded form.
            var normalizedRequestParameters = BuildParameterString(parameters);

            // The body is appended after the sorted list rather than sorted with it.
            if (requestParameters.ContainsKey(OAuthPostBodyKey))
            {
                normalizedRequestParameters += "&" + requestParameters[OAuthPostBodyKey];
            }

            var signatureBase = new StringBuilder();
            // The result has the form "POST&encodedUrl&encodedParams", so values that are already
            // encoded are encoded a second time in the last part.
            signatureBase.AppendFormat("{0}&", httpMethod);
            signatureBase.AppendFormat("{0}&", UrlEncode(normalizedUrl));
            signatureBase.AppendFormat("{0}", UrlEncode(normalizedRequestParameters));
            return signatureBase.ToString();
        }

        private static IEnumerable<KeyValuePair<string, string>> GetQueryParameters(string queryString)
        {
            var kvps = new List<KeyValuePair<string, string>>();
            if (string.IsNullOrEmpty(queryString))
            {
                return kvps;
            }

            // Only pieces with exactly one '=' are kept. From "?a=1&flag&b=x=y", only the pair (a,
            // 1) remains.
            queryString = queryString.Trim(new[] { '?' });
            var pairs = queryString.Split(new[] { '&' });
            return (from pair in pairs select pair.Split(new[] { '=' }) into bits where bits.Length == 2 select new KeyValuePair<string, string>(bits[0], bits[1])).ToArray();
        }



        private static string BuildParameterString(IEnumerable<KeyValuePair<string, string>> parameters)
        {
            var normalizedString = new StringBuilder();
            foreach (var kvp in parameters)
            {
                if (normalizedString.Length > 0)
                {
                    normalizedString.Append('&');
                }
                normalizedString.AppendFormat("{0}={1}", kvp.Key, kvp.Value);
            }
            return normalizedString.ToString();
        }

        public static string UrlEncode(string value)
        {
            // Both this call and the loop encode the whole string, including '&' and '='. A null
            // value makes EscapeDataString throw.
            var result = new StringBuilder(Uri.EscapeDataString(value));

            foreach (var escape in UriRfc3986CharsToEscape)
            {
                // This makes these five characters come out as %XX whatever EscapeDataString does
                // with them.
                result.Replace(escape, HexEscape(escape[0]));
            }
            return result.ToString();
        }

        public static string HexEscape(char character)
        {
            // The result is correct only for characters below 256, which holds for the five
            // characters UrlEncode passes in. For example, '(' (0x28) becomes "%28".
            char[] chars = new char[3];
            int pos = 0;
            EscapeAsciiChar(character, chars, ref pos);
            return new string(chars);
        }

        private static readonly char[] HexUpperChars = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        private static void EscapeAsciiChar(char ch, char[] to, ref int pos)
        {
            to[pos++] = '%';
            // The top nibble of the low byte picks the first hex digit, and the bottom nibble
            // picks the second.
            to[pos++] = HexUpperChars[(ch & 240) >> 4];
            to[pos++] = HexUpperChars[ch & 15];

        }

        private static string ComputeHash(string data, HashAlgorithm hashAlgorithm)
        {
            // The text is hashed as UTF-8, and the 20-byte SHA-1 digest becomes a 28-character
            // Base64 string.
            var dataBuffer = System.Text.Encoding.UTF8.GetBytes(data);
            var hashBytes = hashAlgorithm.ComputeHash(dataBuffer);
            return Convert.ToBase64String(hashBytes);
        }


        public static string GenerateAuthorizationHeader(IDictionary<string, string> requestParameters)
        {
            var sb = new StringBuilder();

            // Every entry is written, sorted by key, with no prefix filter. The result looks like
            // OAuth oauth_consumer_key="…",oauth_nonce="…", with no spaces after the commas.
            foreach (var kvp in requestParameters.OrderBy((kvp) => kvp.Key))
            {
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }
                // Values are quoted but not encoded, so the signature must already be encoded, as
                // CreateRequest does.
                sb.Append(kvp.Key + "=\"" + kvp.Value + "\"");
            }
            return "OAuth " + sb;
        }

        /// <summary>
        /// After sending the auth request, LinkedIn will return some information on 
        /// the token service/provider.  We are only really interested in the token/secret
        /// We are using the responseText that we recieve returned in the funtion below. 
        /// 
        /// In a production application we would want to validate the returned data.
        /// </summary>
        /// <param name="responseText"></param>
        /// <returns></returns>
        private IEnumerable<KeyValuePair<string, string>> ExtractTokenInfo(string responseText)
        {
            // Returns null rather than an empty sequence, so callers that query the result right
            // away throw on an empty reply.
            if (string.IsNullOrEmpty(responseText))
            {
                return null;
            }
            var pairs = responseText.Split(new[] { '&' });
            // A form-encoded reply such as "oauth_token=abc&oauth_token_secret=def" becomes
            // decoded pairs. Any piece without exactly one '=' is dropped.
            return (from pair in pairs select pair.Split(new[] { '=' }) into bits where bits.Length == 2 select new KeyValuePair<string, string>(bits[0], HttpUtility.UrlDecode(bits[1]))).ToArray();
        }

        /// <summary>
        /// This function will parse the page being displayed by the WebBrowser
        /// control as it navigates to the authorization pages
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BrowserNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            var browser = sender as WebBrowser;
            // bit of a hack job here, we are parsing the page for the verification code
            // At the moment all we want from LinkedIn is the verification code (pin)
            if (!e.Uri.AbsoluteUri.ToLower().StartsWith(RedirectUrl) && !e.Uri.AbsoluteUri.ToLower().StartsWith(ReauthenticateUrl))
            {
                // Any other page, including the first authorize page with its token query, is
                // ignored and leaves pin unchanged.
                return;
            }
            var html = browser.SaveToString();
            // The code is taken from the first access-code div that holds only letters, digits or
            // underscores.
            var regex = new Regex("<div class=\"access-code\">(?<pin>[A-Za-z0-9_]+)</div>", RegexOptions.IgnoreCase);
            var match = regex.Match(html);
            if (match.Length > 0)
            {
                var group = match.Groups["pin"];
                if (group.Length > 0)
                {
                    this.pin = group.Captures[0].Value;
                    if (!string.IsNullOrEmpty(pin))
                    {
                        // This runs synchronously up to CreateRequest, which copies pin into the
                        // request parameters before pin is cleared below.
                        this.RetrieveAccessToken();
                    }
                }
            }
            if (string.IsNullOrEmpty(pin))
            {
                // A matching page with no code is reported as a failed sign-in with no exception,
                // and the request token is dropped.
                Profile = null;
                CompleteAuthentication(false, null);
            }
            // Cleared so that later requests, such as Post, do not carry an oauth_verifier.
            pin = null;
            // doing a bit of cleanup.
        }

        /// <summary>
        /// Retrieve the LinkedIn Access Token.  This access tokens represents the 
        /// user's credentials and will allow us to read the profile and post shares
        /// </summary>
        public void RetrieveAccessToken()
        {
            // Signed with the request token and secret stored by Authenticate, plus the scraped
            // code as oauth_verifier.
            var request = CreateRequest("POST", AccessUrl);
            request.BeginGetResponse(result =>
                                         {
                                             try
                                             {
                                                 var httpWebRequest = result.AsyncState as HttpWebRequest;
                                                 if (httpWebRequest == null)
                                                 {
                                                     throw new ArgumentNullException("result", "Request is null");
                                                 }
                                                 using (var response = httpWebRequest.EndGetResponse(result))
                                                 {
                                                     using (var dataStream = response.GetResponseStream())
                                                     {
                                                         using (var reader = new StreamReader(dataStream))
                                                         {
                                                             var responseFromServer = reader.ReadToEnd();
                                                             var kvpResponse = ExtractTokenInfo(responseFromServer);
                                                             // This reply carries the long-lived access token and
                                                             // its secret, which replace the request token in the
                                                             // same two fields.
                                                             var linkedInProfile = new BaseProfile()
                                                             {
                                                                 AccessToken =
                                                                                               kvpResponse.Where(kvp => kvp.Key == OAuthTokenKey).Select(kvp => kvp.Value).
                                                                                               FirstOrDefault(),
                                                                 RefreshToken =
                                                                                               kvpResponse.Where(kvp => kvp.Key == OAuthTokenSecretKey).Select(kvp => kvp.Value).
                                                                                               FirstOrDefault()
                                                             };

                                                             Profile = linkedInProfile;
                                                             // The tokens are saved before the profile fetch, so
                                                             // they persist even if that later step fails.
                                                             LinkedInSettings.Instance.Profile = linkedInProfile;

                                                             // Success is reported by RetrieveProfile only after
                                                             // the user's name has been read.
                                                             RetrieveProfile();
                                                         }
                                                     }
                                                 }
                                             }
                                             catch (Exception ex)
                                             {
                                                 Profile = null;
                                                 CompleteAuthentication(false, ex);
                                             }
                                         }, request);
        }

        private void RetrieveProfile()
        {
            // Retrieve the actual profile data
            var profileUrl = "http://api.linkedin.com/v1/people/~";
            // This GET is signed with the new access token and its secret.
            var req = CreateRequest("GET", profileUrl);

            req.BeginGetResponse(result =>
            {
                try
                {
                    var httpWebRequest = result.AsyncState as HttpWebRequest;
                    if (httpWebRequest == null)
                    {
                        throw new ArgumentNullException("result", "Request parameter is null");
                    }
                    using (var response = httpWebRequest.EndGetResponse(result))
                    {
                        using (var dataStream = response.GetResponseStream())
                        {
                            var root = XElement.Load(dataStream);
                            // A missing element makes Element return null and .Value throw, and
                            // the catch reports a failed sign-in.
                            var fname = root.Element("first-name").Value;
                            var lname = root.Element("last-name").Value;
                            (Profile as BaseProfile).DisplayName = fname + " " + lname;
                            CompleteAuthentication(true, null);

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the access-token step, a failure here leaves Profile and the saved
                    // tokens in place.
                    CompleteAuthentication(false, ex);
                }
            }, req);
        }

        public override void Post(string message)
        {
            // HtmlEncode escapes markup in the message, so "a<b" is sent as "a&lt;b" inside the
            // comment element.
            var share = string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?><share><comment>{0}</comment><visibility><code>anyone</code></visibility></share>", HttpUtility.HtmlEncode(message));

            var sharesUrl = "http://api.linkedin.com/v1/people/~/shares";
            // The XML body is not added to the parameters, so only the OAuth fields are signed.
            var request = CreateRequest("POST", sharesUrl);
            // The body must be written to the request stream before the response is requested, so
            // the response call is nested inside this callback.
            request.BeginGetRequestStream(reqresult =>
            {
                var req = reqresult.AsyncState as HttpWebRequest;
                try
                {
                    using (var requestStream = req.EndGetRequestStream(reqresult))
                    {
                        using (var writer = new StreamWriter(requestStream))
                        {
                            // StreamWriter writes UTF-8 by default, which matches the encoding
                            // named in the XML declaration.
                            writer.Write(share);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure while writing ends the post here, and no response is requested.
                    CompletePost(false, ex, null);
                    return;
                }

                req.BeginGetResponse(result =>
                {
                    try
                    {
                        var httpWebRequest = result.AsyncState as HttpWebRequest;
                        if (httpWebRequest == null)
                        {
                            throw new ArgumentNullException("result", "Request parameter is null");
                        }
                        using (var response = req.EndGetResponse(result))
                        {
                            // The reply body is never read. Success means only that the request
                            // finished without an exception.
                            CompletePost(true, null, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        CompletePost(false, ex, null);
                    }
                }, req);
            }, request);
        }
    }
}
