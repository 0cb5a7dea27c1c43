/*
 * Keeps the signed-in Twitter and Facebook users (null when signed out), the bit.ly account and the
 * networks' keys that the sign-in pages and the helpers use, through the inherited setting helpers
 * of ApplicationSettings, reached through one shared instance.
 */
using DalsaBex.Security.SocialNetworks;

namespace DalsaBex.Security
{
    public class SecuritySettings : ApplicationSettings
    {
        static SecuritySettings()
        {
            Instance = new SecuritySettings();
        }

        public static SecuritySettings Instance { get; private set; }

        public TwitterUserInfo TwitterUserInfo
        {
            get { return RetrieveSetting<TwitterUserInfo>("TwitterUserInfo"); }
            set { WriteSetting("TwitterUserInfo", value); }
        }

        public FacebookUserInfo FacebookUserInfo
        {
            get { return RetrieveSetting<FacebookUserInfo>("FacebookUserInfo"); }
            set { WriteSetting("FacebookUserInfo", value); }
        }

        public string BitLyUserName
        {
            get { return RetrieveSetting<string>("BitLyUserName"); }
            set { WriteSetting("BitLyUserName", value); }
        }

        public string BitLyApiKey
        {
            get { return RetrieveSetting<string>("BitLyApiKey"); }
            set { WriteSetting("BitLyApiKey", value); }
        }

        public string TwitterApiKey
        {
            get { return RetrieveSetting<string>("TwitterApiKey"); }
            set { WriteSetting("TwitterApiKey", value); }
        }

        public string TwitterSecret
        {
            get { return RetrieveSetting<string>("TwitterSecret"); }
            set { WriteSetting("TwitterSecret", value); }
        }

        public string FacebookApiId
        {
            get { return RetrieveSetting<string>("FacebookApiId"); }
            set { WriteSetting("FacebookApiId", value); }
        }
    }
}
