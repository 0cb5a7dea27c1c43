/*
 * An abstract base for social network clients, which report the outcome of each operation through
 * events rather than return values. Each feature pairs a Can flag, a virtual operation and a
 * protected Complete helper that raises the matching event through Utilities.SafeRaise. Most
 * default operations report the feature as unsupported by raising their event at once with success
 * false and no error. A derived class overrides the flag and the operation and calls the Complete
 * helper when its own work finishes. Setting a profile copies its permissions, which the Allowed
 * checks read as bit flags.
 */
using System;
using System.Device.Location;
using System.IO;
using Microsoft.Phone.Controls;

namespace DalsaBex.Social.BaseClasses
{
    public abstract class BaseSocial : ISocial
    {        
        public abstract string Network { get; }
        /// <summary>
        /// In every event below, the bool is the success flag and the Exception is the error, null
        /// when none was passed.
        /// </summary>
        public event EventHandler<DualParameterEventArgs<bool, Exception>> AuthenticationCompleted;
        public event EventHandler<DualParameterEventArgs<bool, Exception>> DisconnectionCompleted;
        /// <summary>
        /// In these three-argument events the string carries the resulting message id, or for
        /// ShortenUrlCompleted the shortened URL.
        /// </summary>
        public event EventHandler<TripleParameterEventArgs<bool, string, Exception>> PostCompleted;
        public event EventHandler<DualParameterEventArgs<bool, Exception>> LikeCompleted;
        public event EventHandler<DualParameterEventArgs<bool, Exception>> RepostCompleted;
        public event EventHandler<DualParameterEventArgs<bool, Exception>> FileUpoadCompleted;
        public event EventHandler<DualParameterEventArgs<bool, Exception>> CommentCompleted;
        public event EventHandler<TripleParameterEventArgs<bool, string, Exception>> ShortenUrlCompleted;
        public event EventHandler<TripleParameterEventArgs<bool, string, Exception>> PostImageCompleted;
        public event EventHandler<TripleParameterEventArgs<bool, string, Exception>> PostVideoCompleted;
        public event EventHandler<DualParameterEventArgs<bool, Exception>> CheckInCompleted;
        public string ApiKey { get; set; }
        public string ApiSecret { get; set; }
        public string AdditionalParameter { get; set; }     

        /// <summary>
        /// By default a client requires authentication but never reports itself as authenticated,
        /// so derived classes must override IsAuthenticated.
        /// </summary>
        public virtual bool RequiresAuthentication
        {
            get { return true; }
        }

        public virtual bool IsAuthenticated
        {
            get { return false; }
        }

        private ISocialProfile profile;

        /// <summary>
        /// Permissions are copied only for a non-null profile; assigning null leaves the previously
        /// copied Permissions in place.
        /// </summary>
        public ISocialProfile Profile
        {
            get { return profile; }
            set
            {
                profile = value;

                if (value != null)
                {
                    Permissions = value.Permissions;
                }
            }
        }

        public SocialPermission Permissions { get; set; }

        /// <summary>
        /// Each check masks Permissions with one flag and is true when any bit of that flag is set,
        /// e.g. Permissions holding Profile and Post makes AllowedToPost true.
        /// </summary>
        protected bool AllowedToAccessProfile
        {
            get { return (Permissions & SocialPermission.Profile) > 0; }
            set { }
        }

        protected bool AllowedToPost
        {
            get { return (Permissions & SocialPermission.Post) > 0; }
        }

        protected bool AllowedToCheckIn
        {
            get { return (Permissions & SocialPermission.CheckIn) > 0; }
        }

        #region Authentication

        /// <summary>
        /// The browser is ignored here; the event carries the current IsAuthenticated value, which
        /// is false unless overridden.
        /// </summary>
        public virtual void Authenticate(WebBrowser browser)
        {
            CompleteAuthentication(IsAuthenticated);
        }

        /// <summary>
        /// Overrides call this when their sign-in flow ends; with no arguments it reports success
        /// and no error.
        /// </summary>
        protected void CompleteAuthentication(bool authenticated = true, Exception error = null)
        {
            Utilities.SafeRaise(AuthenticationCompleted, this, new DualParameterEventArgs<bool, Exception>(authenticated, error));
        }

        #endregion

        #region Disconnect

        /// <summary>
        /// Unlike the other defaults, disconnecting reports success with no error, since the base
        /// holds no connection state to clear.
        /// </summary>
        public virtual void Disconnect()
        {
            Utilities.SafeRaise(DisconnectionCompleted, this, new DualParameterEventArgs<bool, Exception>(true, null));
        }

        /// <summary>
        /// Overrides that do real disconnect work should report through this helper instead of the
        /// base Disconnect.
        /// </summary>
        protected void CompleteDisconnect(bool success = true, Exception error = null)
        {
            Utilities.SafeRaise(DisconnectionCompleted, this, new DualParameterEventArgs<bool, Exception>(success, error));
        }

        #endregion

        #region Post

        public virtual bool CanPost
        {
            get { return false; }
        }

        /// <summary>
        /// The failure event is raised synchronously, inside the Post call, before Post returns.
        /// </summary>
        public virtual void Post(string message)
        {
            CompletePost(false);
        }

        /// <summary>
        /// The parameter order here is success, error, messageId, but the event arguments are built
        /// as success, messageId, error.
        /// </summary>
        protected void CompletePost(bool success = true, Exception error = null, string messageId = null)
        {
            Utilities.SafeRaise(PostCompleted, this, new TripleParameterEventArgs<bool, string, Exception>(success, messageId, error));
        }

        #endregion

        #region Like

        public virtual bool CanLike
        {
            get { return false; }
        }

        public virtual void Like(string messageId)
        {
            CompleteLike(false);
        }

        protected void CompleteLike(bool success = true, Exception error = null)
        {
            Utilities.SafeRaise(LikeCompleted, this, new DualParameterEventArgs<bool, Exception>(success, error));
        }

        #endregion

        #region Repost

        public virtual bool CanRepost
        {
            get { return false; }
        }

        /// <summary>
        /// Both arguments are ignored; the default only reports failure.
        /// </summary>
        public virtual void Repost(string originalMessageId, string message = null)
        {
            CompleteRepost(false);
        }

        protected void CompleteRepost(bool success = true, Exception error = null)
        {
            Utilities.SafeRaise(RepostCompleted, this, new DualParameterEventArgs<bool, Exception>(success, error));
        }

        #endregion

        #region FileUpload

        public virtual bool CanUploadFile
        {
            get { return false; }
        }

        /// <summary>
        /// The stream is neither read nor disposed here.
        /// </summary>
        public virtual void FileUpload(Stream fileStream)
        {
            CompleteFileUpload(false);
        }

        protected void CompleteFileUpload(bool success = true, Exception error = null)
        {
            // Raises the event whose name is spelled FileUpoadCompleted, which is what subscribers
            // must attach to.
            Utilities.SafeRaise(FileUpoadCompleted, this, new DualParameterEventArgs<bool, Exception>(success, error));
        }

        #endregion

        #region Comments

        public virtual bool CanComment
        {
            get { return false; }
        }

        public virtual void Comment(string messageId, string comment)
        {
            CompleteComment(false);
        }

        protected void CompleteComment(bool success = true, Exception error = null)
        {
            Utilities.SafeRaise(CommentCompleted, this, new DualParameterEventArgs<bool, Exception>(success, error));
        }

        #endregion

        #region PostImage

        public virtual bool CanPostImage
        {
            get { return false; }
        }

        /// <summary>
        /// The explicit null is the error argument, so the event carries success false, a null
        /// message id and no error.
        /// </summary>
        public virtual void PostImage(Stream imageStream, string message)
        {
            CompletePostImage(false, null);
        }

        protected void CompletePostImage(bool success = true, Exception error = null, string messageId = null)
        {
            Utilities.SafeRaise(PostImageCompleted, this, new TripleParameterEventArgs<bool, string, Exception>(success, messageId, error));
        }

        #endregion

        #region PostVideo

        public virtual bool CanPostVideo
        {
            get { return false; }
        }

        /// <summary>
        /// As with images, the stream is left untouched and the event reports failure with no
        /// message id.
        /// </summary>
        public virtual void PostVideo(Stream videoStream, string message)
        {
            CompletePostVideo(false, null);
        }

        protected void CompletePostVideo(bool success = true, Exception error = null, string messageId = null)
        {
            Utilities.SafeRaise(PostVideoCompleted, this, new TripleParameterEventArgs<bool, string, Exception>(success, messageId, error));
        }

        #endregion

        #region CheckIn

        public virtual bool CanCheckIn
        {
            get { return false; }
        }

        /// <summary>
        /// The location, place and message are ignored by default; only derived clients use them.
        /// </summary>
        public virtual void CheckIn(GeoCoordinate location, string place, string message)
        {
            CompleteCheckIn(false);
        }

        protected void CompleteCheckIn(bool success = true, Exception error = null)
        {
            Utilities.SafeRaise(CheckInCompleted, this, new DualParameterEventArgs<bool, Exception>(success, error));
        }

        #endregion

        #region ShortenUrl

        public virtual bool CanShortenUrl
        {
            get { return false; }
        }

        /// <summary>
        /// The URL is ignored and a failure with a null shortened URL is raised.
        /// </summary>
        public virtual void ShortenUrl(string origianlUrl)
        {
            CompleteShortenUrl(false);
        }

        /// <summary>
        /// Unlike the other three-argument helpers, the string comes second and the error last,
        /// matching the order of the event arguments.
        /// </summary>
        protected void CompleteShortenUrl(bool success = true, string shortenedUrl = null, Exception error = null)
        {
            Utilities.SafeRaise(ShortenUrlCompleted, this, new TripleParameterEventArgs<bool, string, Exception>(success, shortenedUrl, error));
        }

        #endregion
    }
}
