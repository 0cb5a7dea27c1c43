using System;
using DalsaBex.Social.Implementations;

namespace DalsaBex.Security.SocialNetworks
{
    public static class BitLyHelper
    {
        /// <summary>
        /// Calls back with the short URL, or null when bit.ly could not shorten it.
        /// </summary>
        public static void ShortenUrl(string url, string login, string apiKey, Action<string> callback)
        {
            var bitLy = new BitLy { ApiKey = apiKey, ApiSecret = login };
            bitLy.ShortenUrlCompleted += (sender, e) => callback(e.Parameter1 ? e.Parameter2 : null);
            bitLy.ShortenUrl(url);
        }
    }
}
