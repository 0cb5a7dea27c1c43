/*
 * Signs a user in to Google+ with the OAuth2 authorization-code flow inside a phone web browser,
 * then fetches and stores the user's profile. The login asks Google to show the code on its
 * approval page, and BrowserNavigated pulls the code out of that page's HTML. It stores the code
 * in a temporary profile and calls CompleteLogin, which posts it to the token endpoint and swaps
 * in a profile holding the real access and refresh tokens before the base login goes on.
 * ParseSocialProfile later adds the id and display name and saves the profile through
 * GooglePlusSettings, which the constructor reads back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows.Navigation;
using DalsaBex.Social.BaseClasses;
using Microsoft.Phone.Controls;

namespace DalsaBex.Social.Implementations
{
    /// <summary>
    /// Google+ network for the OAuth2 base class; it replaces the browser handlers and the login
    /// completion in order to exchange an authorization code.
    /// </summary>
    public class GooglePlus : BaseSocialOAuth2
    {
        /// <summary>
        /// Restores the profile saved by an earlier ParseSocialProfile, or null if none exists.
        /// </summary>
        public GooglePlus()
        {
            this.Profile = GooglePlusSettings.Instance.Profile;
        }

        public override string Network
        {
            get
            {
                return "Google+";
            }
        }

        /// <summary>
        /// Runs the base disconnect first and then clears the saved profile.
        /// </summary>
        public override void Disconnect()
        {
            base.Disconnect();
            GooglePlusSettings.Instance.Profile = null;
        }

        /// <summary>
        /// The "urn:ietf:wg:oauth:2.0:oob" redirect makes Google show the code on its approval page
        /// rather than redirecting, which is why RedirectUrl is set to that approval page's
        /// address.
        /// </summary>
        protected override void SetupForAuthentication()
        {
            this.LoginBaseUrl = "https://accounts.google.com/o/oauth2/auth";
            this.RedirectUrl = "https://accounts.google.com/o/oauth2/approval";
            this.ProfileUrlTemplate = "https://www.googleapis.com/plus/v1/people/me?pp=1&access_token={0}";

            this.LoginParameters = new Dictionary<string, string>
            {
                { "client_id", this.ApiKey },
                { "response_type", "code" },
                { "scope", "https://www.googleapis.com/auth/plus.me" },
                { "redirect_uri", "urn:ietf:wg:oauth:2.0:oob" }
            };

            this.TokenKey = "access_token";
            this.ErrorKey = "error";
            this.ErrorDescriptionKey = "error_description";
        }

        /// <summary>
        /// Overrides the base handler with no action, so nothing happens when a navigation starts.
        /// </summary>
        protected override void BrowserNavigating(object sender, NavigatingEventArgs e)
        {
            // The approval page is read on Navigated, once it has loaded
        }

        protected override void BrowserNavigated(object sender, NavigationEventArgs e)
        {
            // Only the approval page is handled; every other page loads without any action here.
            if (e.Uri.AbsoluteUri.StartsWith(this.RedirectUrl))
            {
                var authorizationCode = string.Empty;
                // SaveToString returns the loaded page's HTML, which contains the code.
                string sourceString = (sender as WebBrowser).SaveToString();
                int startPos = sourceString.IndexOf("code=");
                if (startPos >= 0)
                {
                    // Skips the five characters of "code=", so for "...code=XYZ</title>" the text
                    // from here up to the next "<" is "XYZ".
                    startPos += 5;
                    int endPos = sourceString.IndexOf("<", startPos);
                    authorizationCode = sourceString.Substring(startPos, endPos - startPos);
                }

                // No code in the page, or only whitespace, fails the sign-in with a null
                // exception.
                if (string.IsNullOrWhiteSpace(authorizationCode))
                {
                    this.CompleteAuthentication(false, null);
                }
                else
                {
                    // Create a temporary profile holding the authorization code
                    // It will be replaced when the access token is retrieved
                    this.Profile = new BaseProfile
                    {
                        AccessToken = authorizationCode,
                        Permissions = this.Permissions,
                        LastRefreshed = DateTime.Now
                    };
                   
                    // The exchange in CompleteLogin expects the code to be in Profile.AccessToken.
                    this.CompleteLogin();
                }
            }
        }

        /// <summary>
        /// Exchanges the authorization code held in Profile.AccessToken for tokens, then hands over
        /// to the base login with the new profile.
        /// </summary>
        protected override void CompleteLogin()
        {
            // Setup the access token request parameters
            var accessTokenRequestParameters = new Dictionary<string, string>
                {
                    { "client_id", this.ApiKey },
                    { "client_secret", this.ApiSecret },
                    { "redirect_uri", "urn:ietf:wg:oauth:2.0:oob" },
                    { "code", this.Profile.AccessToken },
                    { "grant_type", "authorization_code" }
                };

            // Url encode the parameters for the http request
            var encodedTokenRequestParameters = accessTokenRequestParameters.Select(x => x.Key + "=" + HttpUtility.UrlEncode(x.Value)).ToArray();

            // Create the url for getting the access token for this authorization code
            string url = "https://accounts.google.com/o/oauth2/token";

            // Create a web request from the uri
            var request = WebRequest.CreateHttp(url);
            // The request object is passed as async state to both callbacks below and read back
            // from AsyncState.
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            
            // Start asynchronously loading the http data
            request.BeginGetRequestStream(
                 reqresult =>
                 {
                     // Get the request back from the state parameter
                     var requestFromResult = reqresult.AsyncState as HttpWebRequest;

                     // End the request's async operation to get the steam
                     using (var postDataStream = requestFromResult.EndGetRequestStream(reqresult))
                     {
                         using (var reqWriter = new StreamWriter(postDataStream))
                         {
                             // Writes one form body such as
                             // client_id=ID&client_secret=SECRET&redirect_uri=ENCODED&code=CODE&grant_type=authorization_code,
                             // with each value URL-encoded.
                             reqWriter.Write(string.Join("&", encodedTokenRequestParameters));
                         }
                     }

                     // Start getting the response from the request
                     requestFromResult.BeginGetResponse(
                         result =>
                         {
                             // Get the request back from the state parameter
                             var responseRequest = result.AsyncState as HttpWebRequest;

                             // End the request to complete it
                             try
                             {
                                 // An error status from the token endpoint throws here and reaches
                                 // the catch.
                                 using (var response = responseRequest.EndGetResponse(result))
                                 {
                                     using (var stream = response.GetResponseStream())
                                     {
                                         // Expects a JSON object with access_token, refresh_token,
                                         // token_type and expires_in.
                                         var serializer = new DataContractJsonSerializer(typeof(GooglePlusAuthorizationCode));
                                         var responseData = serializer.ReadObject(stream) as GooglePlusAuthorizationCode;
                                         // Replaces the temporary profile, so the authorization
                                         // code is no longer kept.
                                         this.Profile = new BaseProfile
                                         {
                                             AccessToken = responseData.AccessToken,
                                             RefreshToken = responseData.RefreshToken,
                                             Permissions = this.Permissions,
                                             LastRefreshed = DateTime.Now
                                         };

                                         // Continues the base login only after the real access
                                         // token is in Profile.
                                         base.CompleteLogin();
                                     }
                                 }
                             }
                             catch (Exception ex)
                             {
                                 // Clears the temporary profile so a failed exchange leaves no
                                 // code behind as a token.
                                 this.Profile = null;
                                 this.CompleteAuthentication(false, ex);
                             }
                         },
                         requestFromResult);
                 },
                 request);
        }

        /// <summary>
        /// Reads the "people/me" reply and saves the profile with its id and display name.
        /// </summary>
        protected override void ParseSocialProfile(Stream socialProfileStream)
        {
            var serializer = new DataContractJsonSerializer(typeof(GooglePlusProfileResponse));
            var response = serializer.ReadObject(socialProfileStream) as GooglePlusProfileResponse;

            // If Profile is null or not a BaseProfile, the cast gives null and null is what gets
            // saved.
            var baseProfile = this.Profile as BaseProfile;
            if (baseProfile != null)
            {
                baseProfile.AccessToken = this.Profile.AccessToken;
                baseProfile.LastRefreshed = this.Profile.LastRefreshed;
                baseProfile.Id = response.Id;
                baseProfile.DisplayName = response.DisplayName;
            }

            // Saves the profile even when it is null; the constructor of a later instance loads
            // it.
            GooglePlusSettings.Instance.Profile = baseProfile;
        }

        /// <summary>
        /// Matches the top-level "id" and "displayName" members of the profile reply.
        /// </summary>
        [DataContract]
        public class GooglePlusProfileResponse
        {
            [DataMember(Name = "id")]
            public string Id { get; set; }

            [DataMember(Name = "displayName")]
            public string DisplayName { get; set; }
        }

        /// <summary>
        /// Token endpoint reply; only AccessToken and RefreshToken are copied into the profile.
        /// </summary>
        [DataContract]
        public class GooglePlusAuthorizationCode
        {
            [DataMember(Name = "access_token")]
            public string AccessToken { get; set; }

            [DataMember(Name = "refresh_token")]
            public string RefreshToken { get; set; }

            [DataMember(Name = "token_type")]
            public string TokenType { get; set; }

            [DataMember(Name = "expires_in")]
            public string ExpiresIn { get; set; }
        }

        /// <summary>
        /// Shared settings holder keyed separately from Foursquare; each get and set goes straight
        /// to the settings store.
        /// </summary>
        private class GooglePlusSettings : ApplicationSettings
        {
            private const string ProfileKey = "GooglePlus_Profile";

            public static readonly GooglePlusSettings Instance = new GooglePlusSettings();

            public ISocialProfile Profile
            {
                get { return RetrieveSetting<ISocialProfile>(ProfileKey); }
                set { WriteSetting(ProfileKey, value); }
            }
        }
    }
}
