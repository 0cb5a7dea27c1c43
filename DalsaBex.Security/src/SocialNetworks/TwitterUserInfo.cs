using DalsaBex.Social.BaseClasses;

namespace DalsaBex.Security.SocialNetworks
{
    /// <summary>
    /// The signed-in Twitter profile: its tokens, and its display name, which is the screen name.
    /// </summary>
    public class TwitterUserInfo : BaseProfile
    {
        public string ScreenName
        {
            get { return DisplayName; }
        }
    }
}
