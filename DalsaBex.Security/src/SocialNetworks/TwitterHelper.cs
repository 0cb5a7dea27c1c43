using System;
using DalsaBex.Social.Implementations;

namespace DalsaBex.Security.SocialNetworks
{
    public static class TwitterHelper
    {
        /// <summary>
        /// Posts the status as the user, through Twitter with the keys held in SecuritySettings.
        /// </summary>
        public static void PostStatusUpdate(TwitterUserInfo user, string text, Action<bool> callback)
        {
            var twitter = new Twitter { ApiKey = SecuritySettings.Instance.TwitterApiKey, ApiSecret = SecuritySettings.Instance.TwitterSecret, Profile = user };
            twitter.PostCompleted += (sender, e) => callback(e.Parameter1);
            twitter.Post(text);
        }
    }
}
