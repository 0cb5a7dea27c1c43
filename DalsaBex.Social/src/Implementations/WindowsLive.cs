/*
 * Connects an app to a Windows Live account through the OAuth2 authorization-code flow, renews the
 * access token with a stored refresh token, and posts status messages. SetupForAuthentication
 * supplies the login URL, scopes and response keys. CompleteLogin then trades the received code
 * for access and refresh tokens and hands control back to the base class, whose profile step ends
 * in ParseSocialProfile. The nested WindowsLiveSettings singleton keeps the profile in application
 * settings. The constructor loads it, Disconnect clears it, and RenewRefreshToken and Post read
 * tokens from it. Every network call is asynchronous and reports its outcome through
 * CompleteAuthentication or CompletePost instead of a return value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Net;
using System.Device.Location;
using DalsaBex.Social.BaseClasses;

namespace DalsaBex.Social.Implementations
{
    public class WindowsLive : BaseSocialOAuth2
    {
        public const string Name = "Windows Live";

        public override string Network
        {
            get { return Name; }
        }
        public WindowsLive()
        {
            // Loading the stored profile here lets RenewRefreshToken and Post work with the tokens
            // of an earlier session without a new interactive login.
            Profile = WindowsLiveSettings.Instance.Profile;
        }

        protected override void SetupForAuthentication()
        {
            this.LoginBaseUrl = "https://oauth.live.com/authorize";
            this.RedirectUrl = "https://oauth.live.com/desktop";
            this.ProfileUrlTemplate = "https://apis.live.net/v5.0/me?access_token={0}";

            // Concatenating a null string adds nothing in C#. With both permissions the scope is
            // "wl.signin,wl.offline_access,wl.basic,wl.share", and with neither it is just
            // "wl.signin,wl.offline_access".
            string loginProfile = this.AllowedToAccessProfile ? ",wl.basic" : null;
            string loginPost = this.AllowedToPost ? ",wl.share" : null;

            LoginParameters = new Dictionary<string, string>()
            {
                { "client_id", ApiKey },
                { "response_type", "code" },
                { "scope", "wl.signin,wl.offline_access"+loginProfile+loginPost },
                { "redirect_uri", "https://oauth.live.com/desktop" },
                { "display", "touch" }
            };
            // Matches the "code" response_type above, because the redirect carries an
            // authorization code that CompleteLogin must still exchange for tokens.
            TokenKey = "code";
            ErrorKey = "error";
            ErrorDescriptionKey = "error_description";
        }

        /// <summary>
        /// Disconnects this instance from the social network
        /// </summary>
        public override void Disconnect()
        {
            WindowsLiveSettings.Instance.Profile = null;     
            base.Disconnect();
        }

        /// <summary>
        /// When this runs, Profile.AccessToken holds the authorization code taken from the
        /// redirect, not a usable access token, so it is sent as the "code" parameter.
        /// </summary>
        protected override void CompleteLogin()
        {
            var parameters = new Dictionary<String, String>()
            {
                {"client_id", ApiKey },
                {"client_secret", ApiSecret },
                {"redirect_uri", "https://oauth.live.com/desktop" },
                {"code", Profile.AccessToken },
                {"grant_type", "authorization_code"}
            };

            // Only the values are URL-encoded, and the parameters travel in the query string of a
            // request that keeps CreateHttp's default method.
            string[] paramStrings = parameters.Select(x => x.Key + "=" + HttpUtility.UrlEncode(x.Value)).ToArray();
            String compiledUrl = "https://oauth.live.com/token?" + String.Join("&", paramStrings);

            HttpWebRequest request = WebRequest.CreateHttp(compiledUrl);
            // The request is passed as the async state so the callback can recover it through
            // AsyncState and end the call.
            request.BeginGetResponse(
                (result) => {
                    var loginRequest = result.AsyncState as HttpWebRequest;
                    try
                    {
                        using (var response = loginRequest.EndGetResponse(result))
                        {
                            using (var stream = response.GetResponseStream())
                            {
                                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(WindowsLiveAuthorizationCode));
                                var authorizationCode = ser.ReadObject(stream) as WindowsLiveAuthorizationCode;
                                // Profile is replaced with a new BaseProfile that carries the new
                                // tokens. base.CompleteLogin is called only after they are set, so
                                // any later step sees a real access token.
                                Profile = new BaseProfile()
                                {
                                    AccessToken = authorizationCode.AccessToken,
                                    RefreshToken = authorizationCode.RefreshToken,
                                    Permissions = this.Permissions,
                                    LastRefreshed = DateTime.Now
                                };

                                base.CompleteLogin();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the exchange, such as a network error or an unreadable
                        // body, clears the profile and reports a failed authentication with the
                        // exception. This runs on the response callback, not the caller's thread.
                        Profile = null;
                        this.CompleteAuthentication(false, ex);
                    }
                }
                , request
            );
        }

        protected override void ParseSocialProfile(Stream socialProfileStream)
        {
            // Only the "id" and "name" JSON fields are read. Id and DisplayName are copied only
            // when Profile is a BaseProfile, but the profile is saved either way.
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(WindowsLiveProfile));
            var profile = ser.ReadObject(socialProfileStream) as WindowsLiveProfile;
            var baseProfile = Profile as BaseProfile;
            if (baseProfile != null)
            {
                 baseProfile.Id = profile.Id;
                baseProfile.DisplayName = profile.Name;
            }

            // Storing the profile here, after login, is what lets a later instance's constructor
            // and RenewRefreshToken find the refresh token.
            WindowsLiveSettings.Instance.Profile = Profile;
        }

        [DataContract]
        public class WindowsLiveProfile
        {
            [DataMember(Name="id")]
            public string Id { get; set; }
            [DataMember(Name="name")]
            public string Name { get; set; }
        }

        /// <summary>
        /// The Live Connect OAuth2 Authorization Code has an access token which you can use to perform
        /// operations as the user until the access token expires. The lifetime is typically 1 hour.
        /// Even if the user is not logged in, your app can use the refresh code to get a new access
        /// token by calling the authorize endpoint again without requiring any user action.
        /// </summary>
        [DataContract]
        public class WindowsLiveAuthorizationCode
        {
            [DataMember(Name = "access_token")]
            public string AccessToken { get; set; }
            [DataMember(Name = "refresh_token")]
            public string RefreshToken { get; set; }
            [DataMember(Name = "scope")]
            public string Scope { get; set; }
            [DataMember(Name = "token_type")]
            public string TokenType { get; set; }
            [DataMember(Name = "expires_in")]
            public string ExpiresIn { get; set; }
        }

        /// <summary>
        /// If the refresh token has been stored and successfully loaded this can be executed to
        /// get a new access token with which you can logon a the user.
        /// </summary>
        public void RenewRefreshToken()
        {
            // Without a stored profile or with a blank refresh token, failure is reported with a
            // null exception and no request is sent.
            if (WindowsLiveSettings.Instance.Profile == null || string.IsNullOrWhiteSpace(WindowsLiveSettings.Instance.Profile.RefreshToken))
            {
                this.CompleteAuthentication(false, null);
                return;
            }

            // This is the same token endpoint as CompleteLogin, but the refresh_token grant
            // replaces the code.
            var parameters = new Dictionary<String, String>()
            {
                {"client_id", this.ApiKey},
                {"client_secret", this.ApiSecret},
                {"redirect_uri", "https://oauth.live.com/desktop"},
                {"refresh_token", WindowsLiveSettings.Instance.Profile.RefreshToken},
                {"grant_type", "refresh_token"}
            };

            string[] paramStrings = parameters.Select(x => x.Key + "=" + HttpUtility.UrlEncode(x.Value)).ToArray();
            String compiledUrl = "https://oauth.live.com/token?" + String.Join("&", paramStrings);

            HttpWebRequest request = WebRequest.CreateHttp(compiledUrl);
            request.BeginGetResponse(
                (result) =>
                {
                    try
                    {
                        var loginRequest = result.AsyncState as HttpWebRequest;
                        using (var response = loginRequest.EndGetResponse(result))
                        using (var stream = response.GetResponseStream())
                        {
                            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(WindowsLiveAuthorizationCode));
                            var authorizationCode = ser.ReadObject(stream) as WindowsLiveAuthorizationCode;
                            // The fields of the current Profile object are updated in place, and
                            // the result is then written back to settings. Profile is expected to
                            // be the one the constructor loaded from those same settings.
                            Profile.AccessToken = authorizationCode.AccessToken;
                            Profile.RefreshToken = authorizationCode.RefreshToken;
                            Profile.LastRefreshed = DateTime.Now;

                            WindowsLiveSettings.Instance.Profile = Profile;

                            // Success is reported straight to CompleteAuthentication. Unlike
                            // CompleteLogin, this path does not go through base.CompleteLogin.
                            this.CompleteAuthentication(true, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.CompleteAuthentication(false, ex);
                    }
                }
                , request
            );
        }

        /// <summary>
        /// Post a status update with a message.
        /// </summary>
        public override void Post(string message)
        {
            // Only the posting permission is checked. The access token comes from the stored
            // settings profile, not from the in-memory Profile.
            if (!AllowedToPost)
            {
                CompletePost(false, new Exception("Posting not permitted"), null);
                return;
            }

            const string postMessagesUrl = "https://apis.live.net/v5.0/me/share?access_token={0}";
            // The token is URL-encoded into the query string. For a token "a+b" the URL ends
            // "access_token=a%2bb".
            var postMessagesUrlComplete = String.Format(postMessagesUrl, HttpUtility.UrlEncode(WindowsLiveSettings.Instance.Profile.AccessToken));

            WebRequest request = WebRequest.Create(postMessagesUrlComplete);
            request.Method = "POST";
            request.ContentType = "application/json";

            // Posting takes two asynchronous steps: write the JSON body, then read the response.
            // Each failure path returns right after calling CompletePost, so it is reported once.
            request.BeginGetRequestStream(delegate(IAsyncResult reqResult)
            {
                // StatusUpdate has no DataContract attribute, so the serializer uses its public
                // property names, and the body becomes {"message":"..."}.
                var statusUpdate = new StatusUpdate() { message = message };
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(StatusUpdate));
                try
                {
                    using (Stream requestStream = request.EndGetRequestStream(reqResult))
                        ser.WriteObject(requestStream, statusUpdate);
                }
                catch (Exception ex)
                {
                    CompletePost(false, ex, null);
                    return;
                }

                request.BeginGetResponse((result) =>
                {
                    try
                    {
                        var response = request.EndGetResponse(result);
                        using (var stream = response.GetResponseStream())
                        {
                            DataContractJsonSerializer resSer = new DataContractJsonSerializer(typeof(StatusResponse));
                            var statusResponse = resSer.ReadObject(stream) as StatusResponse;
                            
                            // A post counts as successful only when the response names a sender
                            // with a non-blank id. Otherwise failure is reported with a null
                            // exception.
                            if (statusResponse != null &&
                                statusResponse.from != null &&
                                !string.IsNullOrWhiteSpace(statusResponse.from.id))
                            {
                                CompletePost(true, null, null);
                            }
                            else
                            {
                                CompletePost(false, null, null);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CompletePost(false, ex, null);
                    }
                }, null);
            }, null);
        }

        /// <summary>
        /// The lowercase property names match the JSON keys directly, because these classes are
        /// serialized without DataMember name mappings.
        /// </summary>
        public class StatusUpdate
        {
            public string message { get; set; }
        }
        public class StatusResponse
        {
            public string message { get; set; }
            public StatusFrom from { get; set; }
            public class StatusFrom
            {
                public string name { get; set; }
                public string id { get; set; }
            }
        }
        /// <summary>
        /// Application-settings storage for the Windows Live profile, shared by every WindowsLive
        /// instance through the static Instance.
        /// </summary>
        private class WindowsLiveSettings : ApplicationSettings
        {
            /// <summary>
            /// The single settings key under which the whole profile object is stored.
            /// </summary>
            private const string ProfileKey = "WL_Profile";
            public static readonly WindowsLiveSettings Instance = new WindowsLiveSettings();

            public ISocialProfile Profile
            {
                get
                {
                    return RetrieveSetting<ISocialProfile>(ProfileKey);
                }
                set
                {
                    // Writing null, as Disconnect does, replaces the stored profile so that
                    // RenewRefreshToken then finds nothing to renew.
                    WriteSetting(ProfileKey, value);
                }
            }
        }
    }
}
