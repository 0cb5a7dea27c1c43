/*
 * Signs a user in to Foursquare through the shared OAuth2 flow, turns the returned profile JSON
 * into a stored social profile, and can post a private check-in shout. SetupForAuthentication
 * fills the login URL, redirect, profile URL template and query parameters that the base class
 * uses to run the sign-in. Once a token exists, ParseSocialProfile reads the "users/self" reply
 * and saves the result through FourSquareSettings. The constructor reads that saved profile back
 * and Disconnect clears it, so a sign-in lasts across runs until the user disconnects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using DalsaBex.Social.BaseClasses;

namespace DalsaBex.Social.Implementations
{
    /// <summary>
    /// Foursquare network for the OAuth2 base class; its profile is kept in application settings
    /// under its own key.
    /// </summary>
    public class FourSquare : BaseSocialOAuth2
    {
        /// <summary>
        /// Matches a reply shaped as {"response":{"user":{"id","firstName","lastName"}}}; any other
        /// members of the reply are ignored by the serializer.
        /// </summary>
        [DataContract]
        public class FourSquareProfileResponse
        {
            [DataContract]
            public class ProfileResponse
            {
                [DataContract]
                public class ResponseUser
                {
                    [DataMember(Name = "id")]
                    public string Id { get; set; }
                    [DataMember(Name = "firstName")]
                    public string FirstName { get; set; }
                    [DataMember(Name = "lastName")]
                    public string LastName { get; set; }
                }
                [DataMember(Name = "user")]
                public ResponseUser User { get; set; }
            }
            [DataMember(Name = "response")]
            public ProfileResponse Response { get; set; }
        }

        /// <summary>
        /// Restores whatever profile was saved by an earlier ParseSocialProfile, or null if none
        /// has been written.
        /// </summary>
        public FourSquare()
        {
            Profile = FourSquareSettings.Instance.Profile;
        }

        // Setup the application settings, this will allow us to save authentication data 

        private class FourSquareSettings : ApplicationSettings
        {
            /// <summary>
            /// Single shared instance, so every FourSquare object reads and writes the same stored
            /// profile.
            /// </summary>
            public static readonly FourSquareSettings Instance = new FourSquareSettings();

            /// <summary>
            /// Setting key for the saved profile; it differs from the Google+ key, so the two
            /// networks never overwrite each other.
            /// </summary>
            private const string ProfileKey = "FourSquare_Profile";

            /// <summary>
            /// Each get and set goes straight to the settings store, with no cached copy in this
            /// object.
            /// </summary>
            public ISocialProfile Profile
            {
                get { return RetrieveSetting<ISocialProfile>(ProfileKey); }
                set { WriteSetting(ProfileKey, value); }
            }
        }

        public override string Network
        {
            get { return "FourSquare"; }
        }

        /// <summary>
        /// Supplies the endpoint addresses, the login query and the reply parameter names that the
        /// base sign-in uses.
        /// </summary>
        protected override void SetupForAuthentication()
        {
            LoginBaseUrl = "https://foursquare.com/oauth2/authenticate";
            RedirectUrl = "http://www.dalsabex.com"; // Foursquare needs a value for this
            ProfileUrlTemplate = "https://api.foursquare.com/v2/users/self?oauth_token={0}";

            // A null suffix adds nothing when concatenated, so with both flags on the scope is
            // "offline_access,user_about_me,publish_stream", and with both off it is just
            // "offline_access".
            var generalPermission = AllowedToAccessProfile ? ",user_about_me" : null;
            var posting = AllowedToPost ? ",publish_stream" : null;

            // response_type "token" asks for the access token directly in the redirect instead of
            // an authorization code to exchange.
            LoginParameters = new Dictionary<string, string>()
                                  {
                                        {"client_id", ApiKey},
                                        {"response_type", "token"},
                                        {"scope", "offline_access" + generalPermission + posting }, //Paramter requesting a permenant token not just one for the session
                                        {"redirect_uri", RedirectUrl},
                                        {"display", "touch"}
                                    };
            // Names of the reply parameters that hold the token and any error.
            TokenKey = "access_token";
            ErrorKey = "error";
            ErrorDescriptionKey = "error_description";
        }

        /// <summary>
        /// Clears the saved profile first, so a new FourSquare object starts without one.
        /// </summary>
        public override void Disconnect()
        {
            FourSquareSettings.Instance.Profile = null;
            base.Disconnect();
        }

        /// <summary>
        /// Runs with the profile stream fetched from ProfileUrlTemplate, fills Id and DisplayName
        /// into the current profile and saves it.
        /// </summary>
        protected override void ParseSocialProfile(Stream socialProfileStream)
        {
            var serializer = new DataContractJsonSerializer(typeof(FourSquareProfileResponse));
            var profileObj = serializer.ReadObject(socialProfileStream) as FourSquareProfileResponse;

            // If Profile is null or not a BaseProfile, the cast gives null and null is what gets
            // saved.
            var profile = Profile as BaseProfile;
            if (profile != null)
            {
                profile.AccessToken = Profile.AccessToken;
                profile.LastRefreshed = Profile.LastRefreshed;
                // Reads three levels down, so the reply must contain both "response" and "user".
                profile.Id = profileObj.Response.User.Id;
                // For firstName "Ann" and lastName "Lee" this gives "Ann Lee"; a missing lastName
                // is null and joins as empty, giving "Ann ".
                profile.DisplayName = profileObj.Response.User.FirstName + " " + profileObj.Response.User.LastName;
            }
            // Saves the profile even when it is null.
            FourSquareSettings.Instance.Profile = profile;
        }

        /// <summary>
        /// Sends a form POST to the check-ins endpoint in two asynchronous steps, first writing the
        /// body and then reading the response, and reports the outcome once through CompletePost.
        /// </summary>
        private void PostStatusUpdate(string status)
        {
            var request = WebRequest.Create("https://api.foursquare.com/v2/checkins/add") as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.BeginGetRequestStream(delegate(IAsyncResult reqResult)
                                              {
                                                  try
                                                  {
                                                      using (var reqStream = request.EndGetRequestStream(reqResult))
                                                      {
                                                          using (var writer = new StreamWriter(reqStream))
                                                          {
                                                              // The body becomes
                                                              // oauth_token=TOKEN&shout=ENCODED_TEXT&broadcast=private;
                                                              // only the shout text is URL-encoded.
                                                              writer.Write("oauth_token=" + Profile.AccessToken);
                                                              writer.Write("&shout=" + HttpUtility.UrlEncode(status));
                                                              writer.Write("&broadcast=private");
                                                          }
                                                      }
                                                  }
                                                  catch (Exception ex)
                                                  {
                                                      // A failure while writing the body reports false
                                                      // with the exception.
                                                      CompletePost(false, ex, null);
                                                      // Returning here keeps the response stage from
                                                      // starting after a failed write.
                                                      return;
                                                  }

                                                  request.BeginGetResponse(result =>
                                                                               {
                                                                                   try
                                                                                   {
                                                                                       var webResponse = request.EndGetResponse(result);

                                                                                       using (var responseStream = webResponse.GetResponseStream())
                                                                                       {
                                                                                           using (var reader = new StreamReader(responseStream))
                                                                                           {
                                                                                               // The reply content is read and discarded; an error
                                                                                               // status makes EndGetResponse throw, which leads to
                                                                                               // the catch below instead.
                                                                                               reader.ReadToEnd();
                                                                                           }
                                                                                           CompletePost(true, null, null);
                                                                                       }
                                                                                   }
                                                                                   catch (System.Exception ex)
                                                                                   {
                                                                                       CompletePost(false, ex, null);
                                                                                   }
                                                                               }, null);
                                              }, null);
        }
    }
}
