/*
 * Talks to the Facebook Graph API for one signed-in user. SetupForAuthentication gives the OAuth2
 * base class the dialog URL, redirect, scope and reply keys, and ParseSocialProfile fills the
 * profile from /me. Each publishing method first checks its Can* property and throws if it is
 * false. It then POSTs through HttpHelper.WebRequest with three lambdas: one writes the body, one
 * reads the reply and calls the matching Complete*, and one handles errors. The profile is shared
 * through FacebookSettings: the constructor loads it, ParseSocialProfile saves it and Disconnect
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Net;
using DalsaBex.Social.BaseClasses;

namespace DalsaBex.Social.Implementations
{
    public class Facebook : BaseSocialOAuth2
    {
        #region Constants
        private const string Name = "Facebook";
        /// <summary>
        /// Becomes LoginBaseUrl. The success page is used both as RedirectUrl and as the
        /// redirect_uri login parameter, so the two must stay equal.
        /// </summary>
        private const string LoginUrl = "http://www.facebook.com/dialog/oauth";
        private const string LoginSuccessUrl = "http://www.facebook.com/connect/login_success.html";
        /// <summary>
        /// {0} takes an access token; /me answers for whoever owns that token.
        /// </summary>
        private const string ProfileTemplateUrl = "https://graph.facebook.com/me?access_token={0}";
        private const string FacebookUserFeedUrl = "https://graph.facebook.com/me/feed";
        /// <summary>
        /// Each {0} takes a Graph id. CheckIn, Repost, PostVideo and PostImage fill it with
        /// Profile.Id; Comment and Like fill it with a message id.
        /// </summary>
        private const string FacebookCheckinsUrlTemplate = "https://graph.facebook.com/{0}/checkins";
        private const string FacebookLinksUrlTemplate = "https://graph.facebook.com/{0}/links";
        private const string FacebookLikesUrlTemplate = "https://graph.facebook.com/{0}/likes";
        private const string FacebookCommentsUrlTemplate = "https://graph.facebook.com/{0}/comments";
        private const string FacebookPhotosUrlTemplate = "https://graph.facebook.com/{0}/photos";
        private const string FacebookVideosUrlTemplate = "https://graph.facebook.com/{0}/videos";
        /// <summary>
        /// Raised when a Can* check fails, and used as the fallback reply error by every method
        /// except Like.
        /// </summary>
        private const string ErrorUnableToPost = "Unable to post message to social network. Check that the user is authenticated and they are allowed to post";
        private const string ErrorUnableToLike = "Unable to like message on social network";
        private const string ErrorUnableToComment = "Unable to comment on message";
        #endregion

        public Facebook()
        {
            // Starts from the stored profile. Object initializers run after this, so
            // FacebookHelper.Connect's Profile = user replaces it.
            Profile = FacebookSettings.Instance.FacebookProfile;
        }

        /// <summary>
        /// Gets the name of the social network
        /// </summary>
        public override string Network
        {
            get { return Name; }
        }

        /// <summary>
        /// Prepares the class for authentication. This must implement what is required to prepare the required authentication protocol
        /// Includes but is not limited to Oauth, OAuth2, HTTP Basic Authentication
        /// </summary>
        protected override void SetupForAuthentication()
        {
            this.LoginBaseUrl = LoginUrl;
            this.RedirectUrl = LoginSuccessUrl;
            this.ProfileUrlTemplate = ProfileTemplateUrl;

            // A null string concatenates as empty. With posting allowed but not check-ins, the
            // scope becomes "offline_access, read_stream,publish_stream".
            string loginPost = this.AllowedToPost ? ",publish_stream" : null;
            string loginCheckIn = this.AllowedToCheckIn ? ",publish_checkins" : null;

            LoginParameters = new Dictionary<string, string>()
            {
                { "client_id", ApiKey },
                { "response_type", "token" },
                { "scope", "offline_access, read_stream"+loginPost+loginCheckIn},
                { "redirect_uri", LoginSuccessUrl },
                { "display", "touch" }
            };
            // Names of the redirect parameters that carry the token or the error and its
            // description.
            TokenKey = "access_token";
            ErrorKey = "error";
            ErrorDescriptionKey = "error_description";
         }

        /// <summary>
        /// Disconnects this instance from the social network
        /// </summary>
        public override void Disconnect() 
        {
            // Cleared before the base disconnect, so a later new Facebook() no longer starts from
            // the old user.
            FacebookSettings.Instance.FacebookProfile = null;     
            base.Disconnect();
        }

        /// <summary>
        /// Once the Log in has been completed parses the Profile
        /// Facebook can use /me to get details of the logged on user, so an additional profile is not
        /// required
        /// </summary>
        protected override void ParseSocialProfile(Stream socialProfileStream)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(FacebookProfile));
            // Only id and name are read from /me; everything else in the reply is ignored.
            var profile = ser.ReadObject(socialProfileStream) as FacebookProfile;
            var baseProfile = Profile as BaseProfile;
            // The fields are copied into the existing profile so its access token is kept.
            if (profile != null && baseProfile != null)
            {
                baseProfile.LastRefreshed = Profile.LastRefreshed;
                baseProfile.Id = profile.Id;
                baseProfile.DisplayName = profile.Name;
            }

            // Saved even when Profile was not a BaseProfile; baseProfile is then null, and the
            // stored profile is erased.
            FacebookSettings.Instance.FacebookProfile = baseProfile;
        }

        /// <summary>
        /// Posting of messages is allowed if the user is authenticated and the app is allowed to post
        /// </summary>
        public override bool CanPost
        {
            get { return this.IsAuthenticated && AllowedToPost; }
        }

        /// <summary>
        /// Post a message on the wall of the authenticated user
        /// </summary>
        /// <param name="message">The message to post</param>
        public override void Post(string message)
        {
            // Throws before any request is made. FacebookHelper.Start catches this and calls back
            // false.
            if (!this.CanPost)
            {
                throw new Exception(ErrorUnableToPost);
            }

            // The form body is access_token=<token>&message=<encoded text>, posted to the
            // signed-in user's own feed.
            HttpHelper.WebRequest(FacebookUserFeedUrl, HttpMethod.POST, string.Empty, ContentTypes.FormUrlEncoded,
                // Write the data portion of the request
                (reqStrm, state) =>
                {
                    // Disposing the writer flushes it and closes the request stream, which ends
                    // the body.
                    using (StreamWriter writer = new StreamWriter(reqStrm))
                    {
                        this.WriteAccessToken(writer);
                        WriteParameterJoin(writer);
                        this.WriteMessage(writer, message);
                    }
                }
                // Read and respond to the response
                , (respStrm, state) =>
                {
                    var serializer = new DataContractJsonSerializer(typeof(FacebookPostResponse));
                    var response = serializer.ReadObject(respStrm) as FacebookPostResponse;
                    // Success requires a reply that parsed, carries no error and has a non-blank
                    // id; a reply with an empty id counts as failure.
                    if (response != null && response.Error == null && !string.IsNullOrWhiteSpace(response.Id))
                    {
                        string messageId = response.Id;
                        // The new post's id is handed to CompletePost so callers can comment on it
                        // later.
                        CompletePost(true, null, messageId);
                    }
                    else
                    {
                        var error = ErrorUnableToPost;
                        // Prefers Facebook's own error message. Otherwise it throws the generic
                        // text, and the exception surfaces wherever HttpHelper runs this reader.
                        if (response != null && response.Error != null && !string.IsNullOrWhiteSpace(response.Error.Message)) 
                         {
                             error = response.Error.Message;
                         }

                        throw new Exception(error);
                    }
                }
                // error handler
                , (ex, state) =>
                {
                    // Transport failures reported by HttpHelper become a failed CompletePost
                    // carrying the exception.
                    CompletePost(false, ex, null);
                }
                // Invalid data items
                , null
                // State
                , null);
        }

        /// <summary>
        /// One reply shape serves Post, Comment, CheckIn, Repost, PostVideo and PostImage: an "id"
        /// on success, or an "error" object with message and type.
        /// </summary>
        [DataContract]
        public class FacebookPostResponse
        {
            [DataMember(Name="id")]
            public string Id { get; set; }

            [DataMember(Name = "error")]
            public FacebookError Error { get; set; }

            [DataContract]
            public class FacebookError
            {
                [DataMember(Name="message")]
                public string Message { get; set; }
                [DataMember(Name="type")]
                public string Type { get; set; }
            }
        }

        /// <summary>
        /// The subset of /me that ParseSocialProfile needs.
        /// </summary>
        [DataContract]
        public class FacebookProfile
        {
            [DataMember(Name = "id")]
            public string Id { get; set; }
            [DataMember(Name = "name")]
            public string Name { get; set; }
        }

        /// <summary>
        /// Allowed to comment when authenticated and allowed to post
        /// </summary>
        public override bool CanComment
        {
            // Comments need the same publish permission as posts.
            get { return this.IsAuthenticated && AllowedToPost; }
        }

        /// <summary>
        /// Comments on a message
        /// </summary>
        /// <param name="messageId">the message id</param>
        /// <param name="comment">the comment</param>
        public override void Comment(string messageId, string comment)
        {
            if (!CanComment)
            {
                throw new Exception(ErrorUnableToComment);
            }

            // The comment goes to /{messageId}/comments. The id is placed in the path as given,
            // without encoding.
            var url = string.Format(FacebookCommentsUrlTemplate, messageId);
            HttpHelper.WebRequest(url, HttpMethod.POST, string.Empty, ContentTypes.FormUrlEncoded,
                // Write the data portion of the request
                (reqStrm, state) =>
                {
                    using (StreamWriter writer = new StreamWriter(reqStrm))
                    {
                        // Same token&message body as Post, so the comment text is URL-encoded the
                        // same way.
                        this.WriteAccessToken(writer);
                        WriteParameterJoin(writer);
                        this.WriteMessage(writer, comment);
                    }
                }
                // Read and respond to the response
                ,(respStrm, state) =>
                {
                    var serializer = new DataContractJsonSerializer(typeof(FacebookPostResponse));
                    var response = serializer.ReadObject(respStrm) as FacebookPostResponse;
                    if (response != null && response.Error == null && !string.IsNullOrWhiteSpace(response.Id))
                    {
                        // The new comment's id is checked but not passed on; CompleteComment
                        // reports only success.
                        CompleteComment(true, null);
                    }
                    else
                    {
                        // The fallback text is the posting error, since the comment error is used
                        // only for the permission check.
                        var error = ErrorUnableToPost;
                        if (response != null && response.Error !=null && !string.IsNullOrWhiteSpace(response.Error.Message))
                        {
                            error = response.Error.Message;
                        }

                        throw new Exception(error);
                    }
                 }
                // error handler
                , (ex, state) =>
                {
                    // Network or HttpHelper errors end the comment with failure and the exception.
                    CompleteComment(false, ex);
                }
                 // Invalid data items
                ,null
                // State
                , null);
        }

        /// <summary>
        /// Allowed to like when authenticated and allowed to post
        /// </summary>
        public override bool CanLike
        {
            // Liking needs the same publish permission as posting.
            get { return this.IsAuthenticated && AllowedToPost; }
        }

        /// <summary>
        /// Writes the access token
        /// </summary>
        private void WriteAccessToken(StreamWriter writer)
        {
            // The token is written without URL-encoding, and Profile must be set or this throws.
            writer.Write("access_token="+Profile.AccessToken);
        }

        private void WriteParameterJoin(StreamWriter writer)
        {
            // Written only between pairs, never leading or trailing, so each body is key=value
            // pairs joined by '&'.
            writer.Write("&");
        }
        /// <summary>
        /// Writes the message
        /// </summary>
        /// <param name="writer">the stream</param>
        /// <param name="message">the message</param>
        private void WriteMessage(StreamWriter writer, string message)
        {
            // The message is URL-encoded so '&', '=' and spaces in the text cannot break the form.
            writer.Write("message="+HttpUtility.UrlEncode(message));
        }

        private void WriteKeyValuePair(StreamWriter writer, string key, string value)
        {
            // Same encoding for arbitrary fields such as place, link and coordinates.
            writer.Write(key + "=" + HttpUtility.UrlEncode(value));
        }

        /// <summary>
        /// Writes the multipart form data
        /// </summary>
        /// <param name="boundary">the boundary</param>
        /// <param name="reqStrm">the request stream</param>
        /// <param name="parameters">the optional parameters</param>
        /// <param name="fileDataStream">the file stream</param>
        /// <param name="fileExtension">the file extension</param>
        /// <param name="fileContentType">the content type</param>
        private void WriteMultiPartFormData(string boundary, Stream reqStrm, Tuple<string, string>[] parameters,
            Stream fileDataStream, string fileExtension, string fileContentType)
        {
            // Boundary prefix
            byte[] boundaryEncoder = Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");

            // Each plain field is a header, a blank line, then the raw value; the value is not
            // encoded.
            string contentDispositionFormat = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";

            // Write the pre-file extra parameters
            foreach (var tuple in parameters)
            {
                // Every part starts with CRLF, two dashes and the boundary, so the body begins
                // with a CRLF before the first part.
                reqStrm.Write(boundaryEncoder, 0, boundaryEncoder.Length);
                string formItem = string.Format(contentDispositionFormat, tuple.Item1, tuple.Item2);
                byte[] formItemEncoded = Encoding.UTF8.GetBytes(formItem);
                reqStrm.Write(formItemEncoded, 0, formItemEncoded.Length);
            }

            // Write the file
            reqStrm.Write(boundaryEncoder, 0, boundaryEncoder.Length);

            string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
            // The file part is always named "file" with a "video-" filename plus a fresh GUID and
            // the given extension, for images too.
            string header = string.Format(headerTemplate, "file", "video-" + Guid.NewGuid().ToString() + "." + fileExtension, fileContentType);
            byte[] headerBytes = Encoding.UTF8.GetBytes(header);
            reqStrm.Write(headerBytes, 0, headerBytes.Length);


            // Write file to stream
            byte[] buffer = new byte[4096];
            // Copies the file in 4096-byte chunks until Read returns 0.
            int bytesRead = 0;
            while ((bytesRead = fileDataStream.Read(buffer, 0, buffer.Length)) != 0)
                reqStrm.Write(buffer, 0, bytesRead);
            // Closes the caller's stream, so callers must not reuse imageStream or videoStream
            // afterwards.
            fileDataStream.Close();

            // Complete the request
            byte[] trailer = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            // The closing delimiter has two extra dashes, and closing the request stream then
            // finishes the upload.
            reqStrm.Write(trailer, 0, trailer.Length);
            reqStrm.Close();

        }
        /// <summary>
        /// Likes a message
        /// </summary>
        /// <param name="messageId">the message id</param>
        public override void Like(string messageId)
        {
            if (!CanLike)
            {
                throw new Exception(ErrorUnableToLike);
            }

            // POSTs to /{messageId}/likes with a body holding only the access token, so no '&' is
            // written.
            var url = string.Format(FacebookLikesUrlTemplate, messageId);
            HttpHelper.WebRequest(url, HttpMethod.POST, string.Empty, ContentTypes.FormUrlEncoded,
                // Write the data portion of the request
                (reqStrm, state) =>
                {
                    using (StreamWriter writer = new StreamWriter(reqStrm))
                    {
                        this.WriteAccessToken(writer);
                    }
                }
                // Read and respond to the response
                ,(respStrm, state) =>
                {
                    using (StreamReader reader = new StreamReader(respStrm))
                    {
                        var result = reader.ReadToEnd();
                        // Boolean.Parse throws unless the body reads as true or false. Its value
                        // is not consulted, and CompleteLike(true) follows either way.
                        bool response = Boolean.Parse(result);
                    }
                    CompleteLike(true, null);
                 }
                // error handler
                , (ex, state) =>
                {
                    CompleteLike(false, ex);
                }
                 // Invalid data items
                ,null
                // State
                , null);

        }

        /// <summary>
        /// Checks whether the authenticated user is authorised to manage checkins
        /// </summary>
        public override bool CanCheckIn
        {
            // Check-ins have their own flag, which also adds publish_checkins to the login scope.
            get { return this.IsAuthenticated && AllowedToCheckIn; }
        }

        /// <summary>
        /// Checks into a venue
        /// </summary>
        /// <param name="location">the location</param>
        /// <param name="place">the place / venue</param>
        /// <param name="message">the message to publish </param>
        public override void CheckIn(GeoCoordinate location, string place, string message)
        {
            if (!CanCheckIn)
            {
                throw new Exception(ErrorUnableToPost);
            }

            // Checks in on the signed-in user's own checkins list.
            var url = string.Format(FacebookCheckinsUrlTemplate, this.Profile.Id);
            // Invariant culture keeps '.' as the decimal point. Latitude 51.5 and longitude -0.12
            // give {"latitude":"51.5", "longitude":"-0.12"}, which WriteKeyValuePair then
            // URL-encodes.
            var coordinates = "{\"latitude\":\"" + location.Latitude.ToString(CultureInfo.InvariantCulture) + "\", \"longitude\":\"" + location.Longitude.ToString(CultureInfo.InvariantCulture) + "\"}";
            HttpHelper.WebRequest(url, HttpMethod.POST, string.Empty, ContentTypes.FormUrlEncoded,
                // Write the data portion of the request
                 (reqStrm, state) =>
                 {
                     using( StreamWriter writer = new StreamWriter( reqStrm))
                     {
                         // The body order is token, place, message, coordinates, with '&' between
                         // each pair.
                         this.WriteAccessToken(writer);
                         this.WriteParameterJoin(writer);
                         this.WriteKeyValuePair(writer, "place", place);
                         this.WriteParameterJoin(writer);
                         this.WriteMessage(writer, message);
                         this.WriteParameterJoin( writer);
                         this.WriteKeyValuePair(writer, "coordinates", coordinates);
                    }
                 }
                 // Read and respond to the response
                 , (respStrm, state) =>
                 {
                     var serializer = new DataContractJsonSerializer(typeof(FacebookPostResponse));
                     var response = serializer.ReadObject(respStrm) as FacebookPostResponse;
                     // Uses the same success rule as Post: no error and a non-blank id.
                     if (response != null && response.Error == null && !string.IsNullOrWhiteSpace(response.Id))
                     {
                         CompleteCheckIn(true, null);
                     }
                     else
                     {
                         var error = ErrorUnableToPost;
                         if (response != null && response.Error != null && !string.IsNullOrWhiteSpace(response.Error.Message))
                         {
                             error = response.Error.Message;
                         }

                         throw new Exception(error);
                     }
                 }
                // error handler
                , (ex, state) =>
                {
                    // Failures from HttpHelper end the check-in with the exception.
                    CompleteCheckIn(false, ex);
                }
                 // Invalid data items
                , null
                // State
                , null);

        }

        /// <summary>
        /// Can repost if the user is authenticated and allowed to post
        /// </summary>
        public override bool CanRepost
        {
            get { return this.IsAuthenticated && AllowedToPost; }
        }

        /// <summary>
        /// Posts a link to another status / message as a repost
        /// </summary>
        /// <param name="originalMessageId">the original message id</param>
        /// <param name="message">the optional message</param>
        public override void Repost(string originalMessageId, String message = null)
        {
            if (!CanRepost)
            {
                throw new Exception(ErrorUnableToPost);
            }

            // Reposts as a link on the user's own links list; the body points at the original
            // message.
            var url = string.Format(FacebookLinksUrlTemplate, this.Profile.Id);
            HttpHelper.WebRequest(url, HttpMethod.POST, string.Empty, ContentTypes.FormUrlEncoded,
                // Write the data portion of the request
                (reqStrm, state) =>
                {
                    using (StreamWriter writer = new StreamWriter(reqStrm))
                    {
                        this.WriteAccessToken(writer);
                        this.WriteParameterJoin(writer);
                        // The link is the facebook.com address followed by the original id,
                        // URL-encoded as one value.
                        this.WriteKeyValuePair(writer, "link", "http://www.facebook.com/"+originalMessageId);
                        this.WriteParameterJoin(writer);
                        // The message defaults to null and is still written as a message field.
                        this.WriteMessage(writer, message);
                    }
                }
                // Read and respond to the response
                , (respStrm, state) =>
                {
                    var serializer = new DataContractJsonSerializer(typeof(FacebookPostResponse));
                    var response = serializer.ReadObject(respStrm) as FacebookPostResponse;
                    if (response != null && response.Error == null && !string.IsNullOrWhiteSpace(response.Id))
                    {
                        // The repost's id is not passed on; only success is reported.
                        CompleteRepost(true, null);
                    }
                    else
                    {
                        var error = ErrorUnableToPost;
                        if (response != null && response.Error != null && !string.IsNullOrWhiteSpace(response.Error.Message))
                        {
                            error = response.Error.Message;
                        }

                        throw new Exception(error);
                    }
                }
                // error handler
                , (ex, state) =>
                {
                    // Errors from HttpHelper end the repost with failure and the exception.
                    CompleteRepost(false, ex);
                }
                 // Invalid data items
                , null
                // State
                , null);
        }

        /// <summary>
        /// Checks whether the authenticated user is allowed to post videos
        /// </summary>
        public override bool CanPostVideo
        {
            // Video uploads need the same permission as posts.
            get { return this.IsAuthenticated && AllowedToPost; }
        }

        /// <summary>
        /// Posts a video to Facebook
        /// </summary>
        /// <param name="videoStream">the vide ostream</param>
        /// <param name="message">the message with the posting</param>
        public override void PostVideo(Stream videoStream, string message)
        {
            if (!CanPostVideo)
            {
                throw new Exception(ErrorUnableToPost);
            }

            var url = string.Format(FacebookVideosUrlTemplate, this.Profile.Id);
            // The boundary is a run of dashes with the current tick count in lowercase hex
            // appended, so each upload gets its own boundary.
            var boundary = "---------------------------" + System.DateTime.Now.Ticks.ToString("x");
            // The boundary is substituted into ContentTypes.MultiPartForm, so the header and the
            // body's delimiters match.
            HttpHelper.WebRequest(url, HttpMethod.POST, string.Empty, string.Format(ContentTypes.MultiPartForm, boundary),
                // Pre file parameters
                (reqStrm, state) =>
                {
                    // access_token and message go as form fields ahead of the file, which is sent
                    // as mp4.
                    WriteMultiPartFormData(boundary, reqStrm,
                                            new Tuple<string, string>[]
                                           {
                                                new Tuple<string, string>("access_token", Profile.AccessToken),
                                                new Tuple<string, string>("message", message)
                                           },
                                           videoStream, "mp4", "video/mp4");
                }
                // Read and respond to the response
                , (respStrm, state) =>
                {
                    var serializer = new DataContractJsonSerializer(typeof(FacebookPostResponse));
                    var response = serializer.ReadObject(respStrm) as FacebookPostResponse;
                    if (response != null && response.Error == null && !string.IsNullOrWhiteSpace(response.Id))
                    {
                        // Success is reported without the new video's id.
                        CompletePostVideo(true, null, null);
                    }
                    else
                    {
                        var error = ErrorUnableToPost;
                        if (response != null && response.Error != null && !string.IsNullOrWhiteSpace(response.Error.Message))
                        {
                            error = response.Error.Message;
                        }

                        throw new Exception(error);
                    }
                 }
                // error handler
                , (ex, state) =>
                {
                    // Failures from HttpHelper end the upload with the exception.
                    CompletePostVideo(false, ex, null);
                }
                 // Invalid data items
                , null
                // State
                , null);
        }

        /// <summary>
        /// Checks whether the authenticated user is allowed to post
        /// </summary>
        public override bool CanPostImage
        {
            // Same rule as CanPost.
            get { return this.IsAuthenticated && AllowedToPost; }
        }

        /// <summary>
        /// Posts a image, returning its location on the server
        /// </summary>
        /// <param name="imageStream">the image stream</param>
        /// <param name="message">the optional message with the image</param>
        public override void PostImage(Stream imageStream, string message)
        {
            if (!CanPostImage)
            {
                throw new Exception(ErrorUnableToPost);
            }
            // Uploads to the signed-in user's photos list.
            var url = string.Format(FacebookPhotosUrlTemplate, Profile.Id);
            var boundary = "---------------------------" + System.DateTime.Now.Ticks.ToString("x");
            HttpHelper.WebRequest(url, HttpMethod.POST, string.Empty, string.Format(ContentTypes.MultiPartForm, boundary),
                // Pre-file parameters
                (reqStrm, state) =>
                {
                    // Same multipart layout as PostVideo, with jpg and image/jpeg for the file
                    // part.
                    WriteMultiPartFormData(boundary, reqStrm,
                                            new Tuple<string, string>[]
                                           {
                                                new Tuple<string, string>("access_token", Profile.AccessToken),
                                                new Tuple<string, string>("message", message)
                                           },
                                           imageStream, "jpg", "image/jpeg");
                }
                // Read and respond to the response
                ,(respStrm, state) =>
                {
                    var serializer = new DataContractJsonSerializer(typeof(FacebookPostResponse));
                    var response = serializer.ReadObject(respStrm) as FacebookPostResponse;
                    if (response != null && response.Error == null && !string.IsNullOrWhiteSpace(response.Id))
                    {
                        // The server's id is checked but not returned; CompletePostImage gets null
                        // for it.
                        CompletePostImage(true, null, null);
                    }
                    else
                    {
                        var error = ErrorUnableToPost;
                        if (response != null && response.Error != null && !string.IsNullOrWhiteSpace(response.Error.Message))
                        {
                            error = response.Error.Message;
                        }

                        throw new Exception(error);
                    }
                 }
                // error handler
                , (ex, state) =>
                {
                    // Transport errors end the upload with failure.
                    CompletePostImage(false, ex, null);
                }
                // Invalid data items
                ,null
                // State
                , null);

        }

        /// <summary>
        /// Private store for the Facebook profile, so it persists between Facebook instances and is
        /// not part of SecuritySettings.
        /// </summary>
        private class FacebookSettings : ApplicationSettings
        {
            /// <summary>
            /// One shared instance, used by the constructor, ParseSocialProfile and Disconnect.
            /// </summary>
            public static readonly FacebookSettings Instance = new FacebookSettings();

            public ISocialProfile FacebookProfile
            {
                get
                {
                    // Null when nothing has been saved, so a new Facebook then starts with no
                    // profile.
                    return RetrieveSetting<ISocialProfile>(() => this.FacebookProfile);
                }
                set
                {
                    // Writing null is how Disconnect and ParseSocialProfile erase the saved
                    // profile.
                    WriteSetting<ISocialProfile>(() => this.FacebookProfile, value);
                }
            }
        }
    }
}
