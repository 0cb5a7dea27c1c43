/*
 * Exercises the Facebook, Twitter and BitLy implementations end to end against the fake services.
 * The Facebook test signs in once, then runs each kind of action on the post it created, reading
 * the service's post list to check both the order of kinds and the fields sent. Twitter checks
 * that text with reserved characters is stored as written and that a wrong token secret fails.
 * BitLy checks that one long URL maps to one short link and that an unknown key returns the
 * service's error code.
 */
using System;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Linq;
using DalsaBex.Social;
using DalsaBex.Social.Implementations;
using Xunit;

namespace DalsaBex.Tests
{
    public class SocialTests
    {
        [Fact]
        public void FacebookSignsInAndPostsEachKind()
        {
            var services = Web.Services;
            services.Keys["fb-app"] = "fb-secret";
            new Facebook().Disconnect();
            var facebook = new Facebook { ApiKey = "fb-app", Permissions = SocialPermission.Profile | SocialPermission.Post | SocialPermission.CheckIn };
            var signedIn = Web.SignIn(facebook);
            Assert.True(signedIn.Parameter1, "" + signedIn.Parameter2);
            Assert.Equal(services.User.Name, facebook.Profile.DisplayName);
            Assert.Equal(services.User.Id, new Facebook().Profile.Id);

            var posted = Web.Completed<TripleParameterEventArgs<bool, string, Exception>>(h => facebook.PostCompleted += h, () => facebook.Post("Hello"));
            Assert.True(posted.Parameter1, "" + posted.Parameter3);
            // Parameter2 of PostCompleted is the id the service gave the post.
            Assert.Equal("Hello", services.Posts.Single(p => p.Id == posted.Parameter2).Fields["message"]);
            Assert.True(Web.Completed<DualParameterEventArgs<bool, Exception>>(h => facebook.CommentCompleted += h, () => facebook.Comment(posted.Parameter2, "Nice")).Parameter1);
            Assert.True(Web.Completed<DualParameterEventArgs<bool, Exception>>(h => facebook.LikeCompleted += h, () => facebook.Like(posted.Parameter2)).Parameter1);
            Assert.True(Web.Completed<DualParameterEventArgs<bool, Exception>>(h => facebook.RepostCompleted += h, () => facebook.Repost(posted.Parameter2, "Look")).Parameter1);
            var culture = CultureInfo.CurrentCulture;
            // A German culture writes decimals with a comma, yet the assertion below expects dots
            // in the coordinates. The culture is restored in finally so later code is not
            // affected.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { Assert.True(Web.Completed<DualParameterEventArgs<bool, Exception>>(h => facebook.CheckInCompleted += h, () => facebook.CheckIn(new GeoCoordinate(-37.8, 145.5, 0), "Cafe", "Here")).Parameter1); }
            finally { CultureInfo.CurrentCulture = culture; }
            Assert.Equal("{\"latitude\":\"-37.8\", \"longitude\":\"145.5\"}", services.Posts.Last(p => p.Kind == "checkin").Fields["coordinates"]);
            Assert.True(Web.Completed<TripleParameterEventArgs<bool, string, Exception>>(h => facebook.PostImageCompleted += h, () => facebook.PostImage(new MemoryStream(new byte[] { 1, 2, 3 }), "Pic")).Parameter1);
            Assert.True(Web.Completed<TripleParameterEventArgs<bool, string, Exception>>(h => facebook.PostVideoCompleted += h, () => facebook.PostVideo(new MemoryStream(new byte[] { 4, 5 }), "Clip")).Parameter1);
            var kinds = services.Posts.Where(p => p.Network == "Facebook" && p.AccountId == services.User.Id).Select(p => p.Kind).ToList();
            // This account's last seven posts must match the calls in order, with the repost
            // stored as a link.
            Assert.Equal(new[] { "post", "comment", "like", "link", "checkin", "photo", "video" }, kinds.Skip(kinds.Count - 7));
            // The repost links to the original post by its id.
            Assert.Equal("http://www.facebook.com/" + posted.Parameter2, services.Posts.Last(p => p.Kind == "link").Fields["link"]);
            // The video's bytes are sent as the file of the last post.
            Assert.Equal(new byte[] { 4, 5 }, services.Posts.Last().File);

            facebook.Profile.AccessToken = "wrong";
            var refused = Web.Completed<TripleParameterEventArgs<bool, string, Exception>>(h => facebook.PostCompleted += h, () => facebook.Post("Again"));
            Assert.False(refused.Parameter1);
            // The service's error text is passed through as the exception message.
            Assert.Equal("Invalid OAuth access token.", refused.Parameter3.Message);

            facebook.Disconnect();
            Assert.Null(new Facebook().Profile);
        }

        [Fact]
        public void TwitterSignsInWithThePinAndPosts()
        {
            var services = Web.Services;
            services.Keys["tw-app"] = "tw-secret";
            new Twitter().Disconnect();
            var twitter = new Twitter { ApiKey = "tw-app", ApiSecret = "tw-secret" };
            var signedIn = Web.SignIn(twitter);
            Assert.True(signedIn.Parameter1, "" + signedIn.Parameter2);
            Assert.Equal(services.User.Id, twitter.Profile.Id);
            Assert.Equal(services.User.ScreenName, new Twitter().Profile.DisplayName);

            // Text with parentheses, an ampersand and an exclamation mark must be accepted and
            // stored exactly as written.
            Assert.True(Web.Completed<TripleParameterEventArgs<bool, string, Exception>>(h => twitter.PostCompleted += h, () => twitter.Post("Hello (world) & all!")).Parameter1);
            Assert.Equal("Hello (world) & all!", services.Posts.Last(p => p.Network == "Twitter").Fields["status"]);

            // A wrong value in RefreshToken makes the next Post fail.
            twitter.Profile.RefreshToken = "wrong secret";
            Assert.False(Web.Completed<TripleParameterEventArgs<bool, string, Exception>>(h => twitter.PostCompleted += h, () => twitter.Post("Again")).Parameter1);
            twitter.Disconnect();
            Assert.Null(new Twitter().Profile);

            var stranger = new Twitter { ApiKey = "tw-app", ApiSecret = "not the secret" };
            Assert.False(Web.SignIn(stranger).Parameter1);
        }

        [Fact]
        public void BitLyShortensEachLongUrlToOneLink()
        {
            Web.Services.Keys["bitly-key"] = "reader";
            var bitly = new BitLy { ApiKey = "bitly-key", ApiSecret = "reader" };
            // The ampersand in the query must not split the long URL, and the service records it
            // whole.
            var first = Web.Completed<TripleParameterEventArgs<bool, string, Exception>>(h => bitly.ShortenUrlCompleted += h, () => bitly.ShortenUrl("http://example.com/a?b=c&d=e"));
            Assert.True(first.Parameter1, "" + first.Parameter3);
            Assert.Equal("http://example.com/a?b=c&d=e", Web.Services.ShortLinks[first.Parameter2.Split('/').Last()]);
            // Shortening the same URL again returns the same link.
            Assert.Equal(first.Parameter2, Web.Completed<TripleParameterEventArgs<bool, string, Exception>>(h => bitly.ShortenUrlCompleted += h, () => bitly.ShortenUrl("http://example.com/a?b=c&d=e")).Parameter2);

            var unknown = new BitLy { ApiKey = "unknown", ApiSecret = "reader" };
            var refused = Web.Completed<TripleParameterEventArgs<bool, string, Exception>>(h => unknown.ShortenUrlCompleted += h, () => unknown.ShortenUrl("http://example.com/"));
            Assert.False(refused.Parameter1);
            // The service's status text becomes the exception message.
            Assert.Equal("INVALID_APIKEY", refused.Parameter3.Message);
        }
    }
}
