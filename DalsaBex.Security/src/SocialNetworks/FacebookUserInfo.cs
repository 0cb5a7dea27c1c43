using DalsaBex.Social.BaseClasses;

namespace DalsaBex.Security.SocialNetworks
{
    /// <summary>
    /// The signed-in Facebook profile: its token, permissions and name.
    /// </summary>
    public class FacebookUserInfo : BaseProfile
    {
        public string Name
        {
            get { return DisplayName; }
        }

        /// <summary>
        /// Set when the user has not liked the page whose posts they comment on.
        /// </summary>
        public bool DoesntLike { get; set; }
    }
}
