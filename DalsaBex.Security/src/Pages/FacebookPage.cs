/*
 * Facebook sign-in screen. SignInPage's browser authenticates a Facebook client that is built with
 * the application id from SecuritySettings and asks for profile and post permissions. On success,
 * the returned profile's id, name, tokens, refresh time and permissions are copied into
 * SecuritySettings.FacebookUserInfo.
 */
using DalsaBex.Security.SocialNetworks;
using DalsaBex.Social;
using DalsaBex.Social.Implementations;

namespace DalsaBex.Security.Pages
{
    public class FacebookPage : SignInPage
    {
        protected override ISocial CreateNetwork()
        {
            return new Facebook { ApiKey = SecuritySettings.Instance.FacebookApiId, Permissions = SocialPermission.Profile | SocialPermission.Post };
        }

        protected override void StoreUser(ISocialProfile profile)
        {
            SecuritySettings.Instance.FacebookUserInfo = new FacebookUserInfo { Id = profile.Id, DisplayName = profile.DisplayName, AccessToken = profile.AccessToken,
                RefreshToken = profile.RefreshToken, LastRefreshed = profile.LastRefreshed, Permissions = profile.Permissions };
        }
    }
}
