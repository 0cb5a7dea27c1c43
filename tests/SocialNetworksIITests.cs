/*
 * Checks sign-in for Flickr, YouTube and LinkedIn against the fake services. Each time a profile
 * is saved that a new instance reads back and Disconnect removes. For Flickr and YouTube the
 * token's secret is kept as the profile's RefreshToken. LinkedIn also shares a post whose text
 * must reach the service unchanged.
 */
using System;
using System.Linq;
using DalsaBex.Social;
using DalsaBex.Social.Implementations;
using Xunit;

namespace DalsaBex.Tests
{
    public class SocialNetworksIITests
    {
        [Fact]
        public void FlickrSignsInWithTheMiniToken()
        {
            var services = Web.Services;
            services.Keys["fl-app"] = "fl-secret";
            new Flickr().Disconnect();
            var flickr = new Flickr { ApiKey = "fl-app", ApiSecret = "fl-secret", AdditionalParameter = "http://www.flickr.com/auth-fl-app" };
            var signedIn = Web.SignIn(flickr);
            Assert.True(signedIn.Parameter1, "" + signedIn.Parameter2);
            var saved = new Flickr().Profile;
            Assert.Equal(services.User.Id, saved.Id);
            Assert.Equal(services.User.ScreenName, saved.DisplayName);
            // The profile's RefreshToken holds the secret the service issued with the access
            // token.
            Assert.Equal(services.Tokens[saved.AccessToken].Secret, saved.RefreshToken);
            flickr.Disconnect();
            Assert.Null(new Flickr().Profile);

            var stranger = new Flickr { ApiKey = "fl-app", ApiSecret = "not the secret", AdditionalParameter = "http://www.flickr.com/auth-fl-app" };
            // The same sign-in with a wrong secret must fail.
            Assert.False(Web.SignIn(stranger).Parameter1);
        }

        [Fact]
        public void YouTubeSignsInAndReadsTheProfile()
        {
            var services = Web.Services;
            services.Keys["yt-app"] = "yt-secret";
            new YouTube().Disconnect();
            var youTube = new YouTube { ApiKey = "yt-app", ApiSecret = "yt-secret" };
            var signedIn = Web.SignIn(youTube);
            Assert.True(signedIn.Parameter1, "" + signedIn.Parameter2);
            var saved = new YouTube().Profile;
            Assert.Equal(services.User.Id, saved.Id);
            Assert.Equal(services.User.ScreenName, saved.DisplayName);
            Assert.Equal(services.Tokens[saved.AccessToken].Secret, saved.RefreshToken);
            youTube.Disconnect();
            Assert.Null(new YouTube().Profile);
        }

        [Fact]
        public void LinkedInSignsInWithThePinAndShares()
        {
            var services = Web.Services;
            services.Keys["li-app"] = "li-secret";
            new LinkedIn().Disconnect();
            var linkedIn = new LinkedIn { ApiKey = "li-app", ApiSecret = "li-secret" };
            var signedIn = Web.SignIn(linkedIn);
            Assert.True(signedIn.Parameter1, "" + signedIn.Parameter2);
            Assert.Equal(services.User.Name, new LinkedIn().Profile.DisplayName);

            // Angle brackets and the ampersand must reach the service unchanged in the comment
            // field.
            var posted = Web.Completed<TripleParameterEventArgs<bool, string, Exception>>(h => linkedIn.PostCompleted += h, () => linkedIn.Post("Hello <all> & you"));
            Assert.True(posted.Parameter1, "" + posted.Parameter3);
            Assert.Equal("Hello <all> & you", services.Posts.Last(p => p.Network == "LinkedIn").Fields["comment"]);
            linkedIn.Disconnect();
            Assert.Null(new LinkedIn().Profile);
        }
    }
}
