/*
 * Declares the contract that each social network implementation follows, plus the profile shape it
 * saves. Each action comes as a Can... flag, a method that starts the work and a completion event
 * whose first argument is a success flag and whose last is an Exception. Authenticate takes a
 * WebBrowser because sign-in runs inside an embedded browser page.
 */
using System.Device.Location;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using System;

namespace DalsaBex.Social
{
    public interface ISocial
    {
        string Network { get; }
        bool IsAuthenticated { get; }
        bool RequiresAuthentication { get; }
        ISocialProfile Profile { get; }
        SocialPermission Permissions { get; set; }
        /// <summary>
        /// In the YouTube implementation ApiKey is sent as oauth_consumer_key and ApiSecret forms
        /// the first half of the signing key.
        /// </summary>
        string ApiKey { get; set; }
        string ApiSecret { get; set; }
        string AdditionalParameter { get; set; }

        void Authenticate(WebBrowser browser);

        event EventHandler<DualParameterEventArgs<bool, Exception>> AuthenticationCompleted;

        void Disconnect();

        event EventHandler<DualParameterEventArgs<bool, Exception>> DisconnectionCompleted;
                
        bool CanPost { get; }
        void Post(string message);

        event EventHandler<TripleParameterEventArgs<bool, string, Exception>> PostCompleted;

        bool CanLike { get; }
        void Like(string messageId);

        event EventHandler<DualParameterEventArgs<bool, Exception>> LikeCompleted;

        bool CanRepost { get; }
        void Repost(string originalMessageId, string message = null);

        event EventHandler<DualParameterEventArgs<bool, Exception>> RepostCompleted;
        
        bool CanUploadFile { get; }
        void FileUpload(System.IO.Stream fileStream);

        event EventHandler<DualParameterEventArgs<bool, Exception>> FileUpoadCompleted;

        bool CanComment { get; }
        void Comment(string messageId, string comment);

        event EventHandler<DualParameterEventArgs<bool, Exception>> CommentCompleted;

        bool CanShortenUrl { get; }
        void ShortenUrl(string origianlUrl);

        event EventHandler<TripleParameterEventArgs<bool, string, Exception>> ShortenUrlCompleted;

        bool CanCheckIn { get; }
        void CheckIn(GeoCoordinate location, string place, string message);

        event EventHandler<DualParameterEventArgs<bool, Exception>> CheckInCompleted;

        bool CanPostImage { get; }
        void PostImage(System.IO.Stream imageStream, string message);

        event EventHandler<TripleParameterEventArgs<bool, string, Exception>> PostImageCompleted;

        bool CanPostVideo { get;  }
        void PostVideo(System.IO.Stream videoStream, string message);

        event EventHandler<TripleParameterEventArgs<bool, string, Exception>> PostVideoCompleted;

    }

    /// <summary>
    /// The YouTube implementation stores the access token in AccessToken and its token secret in
    /// RefreshToken, and counts as authenticated only with a non-blank AccessToken.
    /// </summary>
    public interface ISocialProfile
    {
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        DateTime LastRefreshed { get; set; }
        /// <summary>
        /// Read-only here; the YouTube implementation fills them from the account's id and user
        /// name.
        /// </summary>
        string Id { get; }
        string DisplayName { get; }
        SocialPermission Permissions { get; set; }
    }
}
