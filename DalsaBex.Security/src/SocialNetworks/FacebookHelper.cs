using System;
using DalsaBex.Social.Implementations;

namespace DalsaBex.Security.SocialNetworks
{
    public static class FacebookHelper
    {
        public static void PostToWall(FacebookUserInfo user, string text, Action<bool> callback)
        {
            var facebook = Connect(user);
            facebook.PostCompleted += (sender, e) => callback(e.Parameter1);
            Start(() => facebook.Post(text), callback);
        }

        public static void CommentOnPost(FacebookUserInfo user, string postId, string text, Action<bool> callback)
        {
            var facebook = Connect(user);
            facebook.CommentCompleted += (sender, e) => callback(e.Parameter1);
            Start(() => facebook.Comment(postId, text), callback);
        }

        /// <summary>
        /// Facebook as the user, with the application id held in SecuritySettings.
        /// </summary>
        private static Facebook Connect(FacebookUserInfo user)
        {
            return new Facebook { ApiKey = SecuritySettings.Instance.FacebookApiId, Profile = user };
        }

        /// <summary>
        /// Facebook throws when the user may not post; that calls back false.
        /// </summary>
        private static void Start(Action post, Action<bool> callback)
        {
            try
            {
                post();
            }
            catch (Exception)
            {
                callback(false);
            }
        }
    }
}
