/*
 * Twitter sign-in screen. SignInPage's browser authenticates a Twitter client that is built with
 * the key and secret from SecuritySettings. On success, the returned profile's id, name, tokens,
 * refresh time and permissions are copied into SecuritySettings.TwitterUserInfo.
 */
using DalsaBex.Security.SocialNetworks;
using DalsaBex.Social;
using DalsaBex.Social.Implementations;

namespace DalsaBex.Security.Pages
{
    public class TwitterPage : SignInPage
    {
        protected override ISocial CreateNetwork()
        {
            return new Twitter { ApiKey = SecuritySettings.Instance.TwitterApiKey, ApiSecret = SecuritySettings.Instance.TwitterSecret };
        }

        protected override void StoreUser(ISocialProfile profile)
        {
            SecuritySettings.Instance.TwitterUserInfo = new TwitterUserInfo { Id = profile.Id, DisplayName = profile.DisplayName, AccessToken = profile.AccessToken,
                RefreshToken = profile.RefreshToken, LastRefreshed = profile.LastRefreshed, Permissions = profile.Permissions };
        }
    }
}
