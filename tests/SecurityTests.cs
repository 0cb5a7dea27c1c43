/*
 * Checks the sign-in pages and posting helpers of the security library against the fake services
 * reached through Web.Services. The constructor registers app keys and secrets with those services
 * and clears both stored user infos in SecuritySettings.Instance, so each test starts signed out.
 * SignIn opens a test page and then a sign-in page, and waits for the frame to come back; the
 * tests then read what the page stored. Result turns a helper that reports through a callback into
 * a plain return value by waiting on Web.Completed.
 */
using System;
using System.Linq;
using DalsaBex.Security;
using DalsaBex.Security.SocialNetworks;
using Xunit;

namespace DalsaBex.Tests
{
    public class SecurityTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. The keys
        /// given to SecuritySettings must match those registered in Web.Services.Keys, or sign-in
        /// is refused, as the unknown-app case below shows.
        /// </summary>
        public SecurityTests()
        {
            Web.Services.Keys["tw-app"] = "tw-secret";
            Web.Services.Keys["fb-app"] = "fb-secret";
            SecuritySettings.Instance.TwitterApiKey = "tw-app";
            SecuritySettings.Instance.TwitterSecret = "tw-secret";
            SecuritySettings.Instance.FacebookApiId = "fb-app";
            SecuritySettings.Instance.TwitterUserInfo = null;
            SecuritySettings.Instance.FacebookUserInfo = null;
        }

        /// <summary>
        /// Starts a new app and shows DetailPage first, so the frame has a page to return to, then
        /// opens the named sign-in page. The first wait sees the sign-in page replace DetailPage.
        /// The second wait, with a longer limit of 10000, sees the frame return to that same
        /// DetailPage instance, which happens once the sign-in page has finished.
        /// </summary>
        private static void SignIn(string page)
        {
            Phone.NewApp();
            Phone.Frame.Navigate(new Uri("/DalsaBex.Tests;component/DetailPage.xaml", UriKind.Relative));
            var previous = Phone.WaitFor(() => Phone.Frame.Content as DetailPage);
            Phone.Frame.Navigate(new Uri("/DalsaBex.Security;component/Pages/" + page + ".xaml", UriKind.Relative));
            Phone.WaitFor(() => Phone.Frame.Content != previous);
            Phone.WaitFor(() => Phone.Frame.Content == previous, 10000);
        }

        [Fact]
        public void SignInPagesStoreTheUserAndGoBack()
        {
            SignIn("TwitterPage");
            Assert.Equal(Web.Services.User.ScreenName, SecuritySettings.Instance.TwitterUserInfo.ScreenName);
            SignIn("FacebookPage");
            Assert.Equal(Web.Services.User.Name, SecuritySettings.Instance.FacebookUserInfo.Name);

            // An app id with no registered key makes the Facebook sign-in fail. The info is
            // cleared first, so the null check shows that nothing was stored.
            SecuritySettings.Instance.FacebookApiId = "unknown app";
            SecuritySettings.Instance.FacebookUserInfo = null;
            SignIn("FacebookPage");
            Assert.Null(SecuritySettings.Instance.FacebookUserInfo);
        }

        [Fact]
        public void HelpersPostAsTheStoredUser()
        {
            SignIn("TwitterPage");
            SignIn("FacebookPage");
            var services = Web.Services;
            // Result waits for the helper's callback; true means the fake service accepted the
            // call.
            Assert.True(Result(done => FacebookHelper.PostToWall(SecuritySettings.Instance.FacebookUserInfo, "On the wall", done)));
            var post = services.Posts.Last();
            Assert.Equal("On the wall", post.Fields["message"]);
            Assert.True(Result(done => FacebookHelper.CommentOnPost(SecuritySettings.Instance.FacebookUserInfo, post.Id, "A comment", done)));
            // The comment is stored as a post whose "post" field names the wall post it answers.
            Assert.Equal(post.Id, services.Posts.Last().Fields["post"]);
            Assert.True(Result(done => TwitterHelper.PostStatusUpdate(SecuritySettings.Instance.TwitterUserInfo, "A tweet", done)));
            Assert.Equal("A tweet", services.Posts.Last().Fields["status"]);

            // Credentials the services don't know must make each helper report false through its
            // callback.
            var refused = new FacebookUserInfo { AccessToken = "wrong", Permissions = Social.SocialPermission.Post };
            Assert.False(Result(done => FacebookHelper.PostToWall(refused, "Refused", done)));
            Assert.False(Result(done => TwitterHelper.PostStatusUpdate(new TwitterUserInfo { AccessToken = "wrong", RefreshToken = "wrong" }, "Refused", done)));
        }

        [Fact]
        public void ShortenUrlCallsBackWithTheShortLink()
        {
            Web.Services.Keys["bitly-key"] = "reader";
            // The last path segment of the short link is the key under which the fake service
            // records the long URL.
            var shortUrl = Result<string>(done => BitLyHelper.ShortenUrl("http://example.com/story", "reader", "bitly-key", done));
            Assert.Equal("http://example.com/story", Web.Services.ShortLinks[shortUrl.Split('/').Last()]);
            // An unregistered key makes ShortenUrl call back with null.
            Assert.Null(Result<string>(done => BitLyHelper.ShortenUrl("http://example.com/story", "reader", "unknown", done)));
        }

        /// <summary>
        /// Web.Completed is given a subscriber that starts the call. The callback raises the
        /// handler with the value wrapped in ParameterEventArgs, and Parameter1 carries it back
        /// out. The empty second action means nothing else has to be started.
        /// </summary>
        private static T Result<T>(Action<Action<T>> start)
        {
            var result = Web.Completed<ParameterEventArgs<T>>(h => start(value => h(null, new ParameterEventArgs<T>(value))), () => { });
            return result.Parameter1;
        }

        private static bool Result(Action<Action<bool>> start)
        {
            return Result<bool>(start);
        }
    }
}
