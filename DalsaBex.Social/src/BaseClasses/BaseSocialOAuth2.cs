using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace DalsaBex.Social.BaseClasses
{
    public abstract class BaseSocialOAuth2 : BaseSocial
    {
        private int isAuthenticating;

        protected string LoginBaseUrl { get; set; }

        protected string RedirectUrl { get; set; }

        /// <summary>
        /// Gets or sets the template of the url to call to retrieve the user's profile
        /// </summary>
        /// <value>
        /// The profile URL template.
        /// </value>
        protected string ProfileUrlTemplate { get; set; }

        /// <summary>
        /// Gets or sets the parameters for the call to the authorization url
        /// </summary>
        /// <value>
        /// The login parameters.
        /// </value>
        protected Dictionary<string, string> LoginParameters { get; set; }

        /// <summary>
        /// Gets or sets the token key used to retrieve the access token from the response data
        /// </summary>
        /// <value>
        /// The token key.
        /// </value>
        protected string TokenKey { get; set; }

        /// <summary>
        /// Gets or sets the error key used to retrieve the error message from the response data
        /// </summary>
        /// <value>
        /// The error key.
        /// </value>
        protected string ErrorKey { get; set; }

        /// <summary>
        /// Gets or sets the error description key used to retrieve the error description from the response data
        /// </summary>
        /// <value>
        /// The error description key.
        /// </value>
        protected string ErrorDescriptionKey { get; set; }

        public override bool IsAuthenticated
        {
            get
            {
                return Profile != null && !string.IsNullOrWhiteSpace(Profile.AccessToken);
            }
        }

        public override void Disconnect()
        {
            base.Disconnect();
            this.Profile = null;
        }

        public override void Authenticate(WebBrowser browser)
        {
            browser.IsScriptEnabled = true;

            // Check if we're already authenticating
            if (Interlocked.CompareExchange(ref this.isAuthenticating, 1, 0) == 1)
            {
                return;
            }

            this.SetupForAuthentication();

            // Generate the url encoded parameters for the login request
            string[] urlParams = this.LoginParameters
                .Select(x => x.Key + "=" + HttpUtility.UrlEncode(x.Value))
                .ToArray();

            // Create the login url from the defined login base url and the url-encoded login parameters
            string url = LoginBaseUrl + (LoginBaseUrl.EndsWith("?") ? "" : "?") + string.Join("&", urlParams);

            browser.Navigated += BrowserNavigated;
            browser.Navigating += BrowserNavigating;
            browser.LoadCompleted += BrowserLoadCompleted;

            // Navigate the browser to the login URL
            browser.Navigate(new Uri(url));
        }

        protected virtual void BrowserLoadCompleted(object sender, NavigationEventArgs e)
        {
        }

        protected virtual void BrowserNavigated(object sender, NavigationEventArgs e)
        {
        }

        protected virtual void BrowserNavigating(object sender, NavigatingEventArgs e)
        {
            if (e.Uri.AbsoluteUri.ToLower().StartsWith(this.RedirectUrl.ToLower()))
            {
                try
                {
                    // try to extract the url fragment or query data
                    string fragment = !string.IsNullOrWhiteSpace(e.Uri.Fragment) ? e.Uri.Fragment.TrimStart('#') : string.Empty;
                    string query = !string.IsNullOrWhiteSpace(e.Uri.Query) ? e.Uri.Query.TrimStart('?') : string.Empty;

                    // concatenate the uri params from both the query and fragment
                    var parameters = query.Split('&')
                        .Union(fragment.Split('&'))
                        .Select(pair => new { pair, bits = pair.Split('=') })
                        .Where(a => a.bits.Length == 2)
                        .Select(a => new KeyValuePair<string, string>(a.bits[0], HttpUtility.UrlDecode(a.bits[1])))
                        .ToArray();

                    // Try to find the access token
                    string accessToken = parameters
                        .Where(kvp => kvp.Key == this.TokenKey)
                        .Select(kvp => kvp.Value)
                        .FirstOrDefault();

                    // If the access token is null check for an error message
                    if (string.IsNullOrWhiteSpace(accessToken))
                    {
                        // Try to find the error description, if not found use the error itself
                        string errorMessage = parameters
                            .Where(kvp => kvp.Key == this.ErrorDescriptionKey)
                            .Select(kvp => kvp.Value)
                            .FirstOrDefault();

                        if (string.IsNullOrWhiteSpace(errorMessage))
                        {
                            // If we didn't get an error description, look for just the error;
                            errorMessage = parameters
                                .Where(kvp => kvp.Key == this.ErrorKey)
                                .Select(kvp => kvp.Value)
                                .FirstOrDefault();
                        }

                        this.CompleteAuthentication(false, new Exception(errorMessage));
                    }
                    else
                    {
                        // Create the social profile using the provided access token
                        var profile = CreateProfile();
                        profile.AccessToken = accessToken;
                        profile.Permissions = this.Permissions;
                        profile.LastRefreshed = DateTime.Now;

                        this.Profile = profile;

                        CompleteLogin();
                    }
                }
                finally
                {
                    var browser = sender as WebBrowser;
                    if (browser != null)
                    {
                        browser.Navigated -= BrowserNavigated;
                        browser.Navigating -= BrowserNavigating;
                        browser.LoadCompleted -= BrowserLoadCompleted;
                    }

                    Interlocked.Exchange(ref this.isAuthenticating, 0);
                }
            }
        }

        protected virtual BaseProfile CreateProfile()
        {
            return new BaseProfile();
        }

        protected virtual void CompleteLogin()
        {
            this.RequestUserProfile();
        }

        protected virtual void RequestUserProfile()
        {
            // Create the url for the profile retrieval by inserting the access token into the profile url template
            string url = string.Format(this.ProfileUrlTemplate, HttpUtility.UrlEncode(this.Profile.AccessToken));

            // Create the request from the configured url
            var profileRequest = WebRequest.Create(new Uri(url));

            // Set the method of the request and start an async request to retrieve the user's profile.
            profileRequest.Method = HttpMethod.GET.ToString();
            profileRequest.BeginGetResponse(
                result =>
                {
                    try
                    {
                        // Get the profile request back from the state
                        var request = result.AsyncState as HttpWebRequest;
                        if (request != null)
                        {
                            // Complete the response for the request
                            var response = request.EndGetResponse(result);

                            // Retrieve the response stream for the request
                            using (var stream = response.GetResponseStream())
                            {
                                // Parse the response
                                this.ParseSocialProfile(stream);

                                this.CompleteAuthentication(true, null);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Profile = null;
                        this.CompleteAuthentication(false, ex);
                    }
                },
                profileRequest);
        }

        protected abstract void SetupForAuthentication();
        protected abstract void ParseSocialProfile(Stream socialProfileStream);
    }
}
