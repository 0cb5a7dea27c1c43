/*
 * Runs the sign-in flows of three social networks against the fake services and checks what each
 * one stores. Each test first registers the app secret in Web.Services.Keys and disconnects a
 * throwaway instance, so no profile from an earlier run remains. New instances then read the saved
 * profile, which shows it is shared rather than held per object. Web.SignIn and Web.Completed wait
 * for the network's completion event and return its arguments, whose last parameter carries the
 * error shown in assertion messages.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Phone.Controls;
using DalsaBex.Social;
using DalsaBex.Social.Implementations;
using Xunit;

namespace DalsaBex.Tests
{
    public class SocialNetworksIIITests
    {
        [Fact]
        public void WindowsLiveSignsInRenewsItsTokenAndPosts()
        {
            var services = Web.Services;
            services.Keys["wl-app"] = "wl-secret";
            new WindowsLive().Disconnect();
            var live = new WindowsLive { ApiKey = "wl-app", ApiSecret = "wl-secret", Permissions = SocialPermission.Profile | SocialPermission.Post };
            var signedIn = Web.SignIn(live);
            Assert.True(signedIn.Parameter1, "" + signedIn.Parameter2);
            Assert.Equal(services.User.Id, live.Profile.Id);
            Assert.Equal(services.User.Name, new WindowsLive().Profile.DisplayName);

            var first = live.Profile.AccessToken;
            // RenewRefreshToken reports through AuthenticationCompleted, the same event as
            // sign-in, and the saved profile gets a new access token.
            var renewed = Web.Completed<DualParameterEventArgs<bool, Exception>>(h => live.AuthenticationCompleted += h, () => live.RenewRefreshToken());
            Assert.True(renewed.Parameter1, "" + renewed.Parameter2);
            Assert.NotEqual(first, new WindowsLive().Profile.AccessToken);

            var posted = Web.Completed<TripleParameterEventArgs<bool, string, Exception>>(h => live.PostCompleted += h, () => live.Post("Hello"));
            Assert.True(posted.Parameter1, "" + posted.Parameter3);
            Assert.Equal("Hello", services.Posts.Last(p => p.Network == "Windows Live").Fields["message"]);

            // A token the service rejects makes Post report false through PostCompleted.
            live.Profile.AccessToken = "wrong";
            Assert.False(Web.Completed<TripleParameterEventArgs<bool, string, Exception>>(h => live.PostCompleted += h, () => live.Post("Again")).Parameter1);
            live.Disconnect();
            Assert.Null(new WindowsLive().Profile);
            // After Disconnect no stored profile is left, so renewal fails.
            Assert.False(Web.Completed<DualParameterEventArgs<bool, Exception>>(h => live.AuthenticationCompleted += h, () => live.RenewRefreshToken()).Parameter1);

            // A wrong secret fails sign-in and leaves IsAuthenticated false.
            var stranger = new WindowsLive { ApiKey = "wl-app", ApiSecret = "not the secret" };
            Assert.False(Web.SignIn(stranger).Parameter1);
            Assert.False(stranger.IsAuthenticated);
        }

        [Fact]
        public void FourSquareSignsInWithTheTokenInTheFragment()
        {
            var services = Web.Services;
            services.Keys["4sq-app"] = "4sq-secret";
            new FourSquare().Disconnect();
            var foursquare = new FourSquare { ApiKey = "4sq-app", ApiSecret = "4sq-secret", Permissions = SocialPermission.Profile };
            var signedIn = Web.SignIn(foursquare);
            Assert.True(signedIn.Parameter1, "" + signedIn.Parameter2);
            Assert.Equal(services.User.Id, foursquare.Profile.Id);
            Assert.Equal(services.User.Name, new FourSquare().Profile.DisplayName);

            // A second sign-in on the same browser completes once.
            var browser = new WebBrowser();
            var completions = 0;
            // This counting handler stays subscribed across both calls, so it sees every
            // completion. A count of 2 after the pause shows that neither sign-in completed twice.
            foursquare.AuthenticationCompleted += (sender, e) => Interlocked.Increment(ref completions);
            Web.Completed<DualParameterEventArgs<bool, Exception>>(h => foursquare.AuthenticationCompleted += h, () => foursquare.Authenticate(browser));
            Web.Completed<DualParameterEventArgs<bool, Exception>>(h => foursquare.AuthenticationCompleted += h, () => foursquare.Authenticate(browser));
            Thread.Sleep(500);
            Assert.Equal(2, completions);
            foursquare.Disconnect();
            Assert.Null(new FourSquare().Profile);

            var stranger = new FourSquare { ApiKey = "unknown" };
            var refused = Web.SignIn(stranger);
            Assert.False(refused.Parameter1);
            // The service's error code comes back as the exception message.
            Assert.Equal("invalid_client", refused.Parameter2.Message);
        }

        [Fact]
        public void GooglePlusSignsInWithTheCodeOfTheApprovalPage()
        {
            var services = Web.Services;
            services.Keys["gp-app"] = "gp-secret";
            new GooglePlus().Disconnect();
            var google = new GooglePlus { ApiKey = "gp-app", ApiSecret = "gp-secret", Permissions = SocialPermission.Profile };
            var signedIn = Web.SignIn(google);
            Assert.True(signedIn.Parameter1, "" + signedIn.Parameter2);
            Assert.Equal(services.User.Id, google.Profile.Id);
            Assert.Equal(services.User.Name, new GooglePlus().Profile.DisplayName);
            // Only the requested permission is saved in the profile.
            Assert.Equal(SocialPermission.Profile, new GooglePlus().Profile.Permissions);
            google.Disconnect();
            Assert.Null(new GooglePlus().Profile);

            var stranger = new GooglePlus { ApiKey = "gp-app", ApiSecret = "not the secret" };
            Assert.False(Web.SignIn(stranger).Parameter1);
            Assert.False(stranger.IsAuthenticated);
        }
    }
}
