/*
 * Plain data holder for one signed-in social account: access and refresh tokens, last refresh
 * time, identity and granted permissions.
 */
using Microsoft.Phone.Controls;

namespace DalsaBex.Social.BaseClasses
{
    public class BaseProfile : ISocialProfile
    {
        /// <summary>
        /// A null or whitespace token makes the OAuth2 base class report not authenticated.
        /// </summary>
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public System.DateTime LastRefreshed { get; set; }

        public string Id { get; set; }

        public string DisplayName { get; set; }

        public SocialPermission Permissions { get; set; }
    }
}
