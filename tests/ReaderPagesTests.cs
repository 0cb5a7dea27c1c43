/*
 * Drives the reader's pages through the phone's root frame. Each test builds a new reader with
 * ReaderTests.NewReader, records posts through Web.Services, refreshes, then opens the main,
 * reader or settings page and calls its view model on the UI thread. Assertions read navigation
 * from Phone.Frame, the application bar's item texts, the messages MessageBox records and the last
 * Shown value of each task. Sign-in flows go to another page and return, so those waits allow ten
 * seconds for the frame to come back to the same page instance. The assembly disables parallel
 * tests, and these tests share the application, the security settings and the licence field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using DalsaBex.Security;
using DalsaBex.SocialReader;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Xunit;

namespace DalsaBex.Tests
{
    public class ReaderPagesTests
    {
        /// <summary>
        /// The text the settings view model shows for an account that is not signed in.
        /// </summary>
        private const string SignedOut = "(tap to sign in)";

        /// <summary>
        /// xUnit builds a new instance for each test, so this resets shared state before every
        /// test: no stored Twitter or Facebook account, no recorded message boxes, and OK as the
        /// answer to any confirmation.
        /// </summary>
        public ReaderPagesTests()
        {
            SecuritySettings.Instance.TwitterUserInfo = null;
            SecuritySettings.Instance.FacebookUserInfo = null;
            lock (MessageBox.Shown) MessageBox.Shown.Clear();
            MessageBox.Answer = MessageBoxResult.OK;
        }

        /// <summary>
        /// Takes a full URI, unlike Phone.Open, so a test can add a query string. Phone.WaitFor
        /// returns as soon as the frame holds any TPage.
        /// </summary>
        private static TPage Open<TPage>(string uri) where TPage : PhoneApplicationPage
        {
            Phone.Frame.Navigate(new Uri(uri, UriKind.Relative));
            return Phone.WaitFor(() => Phone.Frame.Content as TPage);
        }

        /// <summary>
        /// Wraps the action as a function so Phone.OnUI can run it on the UI thread and wait; an
        /// exception comes back wrapped in an AggregateException.
        /// </summary>
        private static void Do(Action action)
        {
            Phone.OnUI(() => { action(); return true; });
        }

        /// <summary>
        /// Lists the texts of the items still on the bar, buttons and menu items together, sorted
        /// so tests can compare with an alphabetical array. ReaderAppPage adds every possible item,
        /// so the expected arrays show which ones the view model removed.
        /// </summary>
        private static string[] Bar(PhoneApplicationPage page)
        {
            return page.ApplicationBar.Buttons.Cast<IApplicationBarMenuItem>().Concat(page.ApplicationBar.MenuItems.Cast<IApplicationBarMenuItem>())
                .Select(item => item.Text).OrderBy(text => text).ToArray();
        }

        /// <summary>
        /// Single throws unless exactly one button has the text, so this also checks that the
        /// button is still on the bar.
        /// </summary>
        private static bool Enabled(PhoneApplicationPage page, string text)
        {
            return page.ApplicationBar.Buttons.Cast<IApplicationBarIconButton>().Single(b => b.Text == text).IsEnabled;
        }

        [Fact]
        public void MainPageShowsTheListsFollowsUpdatesAndOpensPages()
        {
            ReaderConfiguration configuration;
            var repository = ReaderTests.NewReader(out configuration);
            ReaderTests.Post("Facebook", "post", new Dictionary<string, string> { { "message", "Page news" } });
            var page = Open<MainPage>("/Pages/MainPage.xaml");
            var model = page.Model;
            var updating = new List<bool>();
            // Records IsUpdating on each change; one round of updating gives two entries, true
            // then false.
            model.PropertyChanged += (sender, e) => { if (e.PropertyName == "IsUpdating") updating.Add(model.IsUpdating); };
            ReaderTests.Refresh(repository);
            Phone.WaitFor(() => updating.Count == 2);

            Assert.Equal(new[] { true, false }, updating);
            // The view model exposes the repository's own collections, which is why Assert.Same is
            // used rather than Equal.
            Assert.Same(repository.Activities, model.AllActivities);
            Assert.Same(repository.FilteredLists, model.FilteredLists);
            // NewReader configures DisplayMode "panorama", so the panorama view is visible and the
            // list view collapsed.
            Assert.Equal(new[] { Visibility.Collapsed, Visibility.Visible }, new[] { model.ListModeVisibility, model.PanoramaModeVisibility });
            // Added is in the order the base reported activities, so it is sorted newest first
            // before the reference comparison with the repository's order.
            Assert.Equal(repository.Activities.Select(a => a.SocialActivity), model.Added.OrderByDescending(a => a.TimeStamp).ToList(), ReferenceEqualityComparer.Instance);
            Assert.Contains("purchase", Bar(page));

            var social = model.FilteredLists[0].Activities;
            // Opening an activity from list 0 builds a reader page query from its source, its
            // URL-encoded id and the list index.
            Do(() => model.DisplaySocialActivity(social[0], social));
            Phone.WaitFor(() => Phone.Frame.Content as ReaderPage);
            Assert.Equal("/Pages/Reader/ReaderPage.xaml?source=" + social[0].SocialActivity.FeedSource.Source + "&id=" + WebUtility.UrlEncode(social[0].SocialActivity.Id) + "&list=0",
                Phone.Frame.CurrentSource.OriginalString);
            Do(() => Phone.Frame.GoBack());
            Phone.WaitFor(() => Phone.Frame.Content == page);
            Do(model.DisplaySettings);
            Phone.WaitFor(() => Phone.Frame.Content as SettingsPage);
            Do(() => Phone.Frame.GoBack());
            Phone.WaitFor(() => Phone.Frame.Content == page);
            Do(model.DisplayAbout);
            Phone.WaitFor(() => Phone.Frame.Content as AboutPage);

            // Setting the private static "trial" field of LicenseInformation to false makes a
            // newly opened main page drop the purchase item; the finally block puts true back
            // because every later test shares the field.
            var trial = typeof(LicenseInformation).GetField("trial", BindingFlags.NonPublic | BindingFlags.Static);
            trial.SetValue(null, false);
            try
            {
                // WaitFor polls until the new page's bar no longer lists purchase.
                var paid = Open<MainPage>("/Pages/MainPage.xaml");
                Phone.WaitFor(() => !Bar(paid).Contains("purchase"));
            }
            finally
            {
                trial.SetValue(null, true);
            }
        }

        [Fact]
        public void ReaderPageSharesTheOpenedTweetAsTheSignedInUser()
        {
            ReaderConfiguration configuration;
            var repository = ReaderTests.NewReader(out configuration);
            // The status carries this test's tag, so the Twitter search source picks it up; the
            // two mentions feed the reply-all check.
            ReaderTests.Post("Twitter", "status", new Dictionary<string, string> { { "status", "Hello @Bob and @carol " + ReaderTests.Tag } });
            ReaderTests.Post("Facebook", "post", new Dictionary<string, string> { { "message", "Page news" } });
            ReaderTests.Refresh(repository);
            Open<MainPage>("/Pages/MainPage.xaml");
            var list = repository.FilteredLists[0].Activities;
            var tweet = list.First(a => a.SocialActivity.Description.StartsWith("Hello @Bob"));
            var index = list.IndexOf(tweet);
            // Same query form as DisplaySocialActivity builds: source, URL-encoded id and list 0.
            var page = Open<ReaderPage>("/Pages/Reader/ReaderPage.xaml?source=Twitter&id=" + WebUtility.UrlEncode(tweet.SocialActivity.Id) + "&list=0");
            var model = page.Model;
            // WaitFor polls until Activity is no longer null.
            Phone.WaitFor(() => model.Activity);

            Assert.Same(tweet, model.Activity);
            Assert.True(page.ApplicationBar.IsVisible);
            Assert.Equal(index, model.ActivityIndex);
            Assert.True(tweet.SocialActivity.Read);
            // For a tweet the bar keeps navigation, purchase and the Twitter actions; every other
            // button has been removed.
            Assert.Equal(new[] { "next", "previous", "purchase", "reply", "reply all", "retweet", "tweet" }, Bar(page));
            // Previous is enabled only when the tweet is not first, next only when it is not last;
            // at index 0 of a two-item list, previous is off and next is on.
            Assert.Equal(index > 0, Enabled(page, "previous"));
            Assert.Equal(index < list.Count - 1, Enabled(page, "next"));
            // bit.ly is enabled by the configured keys, which the security part's helper uses.
            Phone.WaitFor(() => tweet.SocialActivity.HasShortenedUrl);
            // The last path segment of the shortened URL is the key that Web.Services.ShortLinks
            // maps back to the tweet's URL.
            Assert.Equal(tweet.SocialActivity.Url, Web.Services.ShortLinks[tweet.SocialActivity.ShortenedUrl.Split('/').Last()]);

            // Without a stored account, the sign-in page signs in (with the configured keys) and comes back.
            Do(model.ReplyAll);
            // With no stored account, ReplyAll goes to sign-in; the wait lasts until an account is
            // stored and the frame is back on the same page instance. ReplyAll is then called
            // again to fill the text.
            Phone.WaitFor(() => SecuritySettings.Instance.TwitterUserInfo != null && Phone.Frame.Content == page, 10000);
            Do(model.ReplyAll);
            // The mentions appear lowercased, followed by the author's screen name.
            Assert.Equal("@bob @carol @" + ReaderTests.PageOwner.ScreenName, model.TextToPost);
            // Remaining characters are 140 minus the text length; a 20-character reply leaves 120.
            Assert.Equal(140 - model.TextToPost.Length, model.CharactersRemaining);
            // While composing, ok and cancel replace the share actions next to navigation and
            // purchase.
            Assert.Equal(new[] { "cancel", "next", "ok", "previous", "purchase" }, Bar(page));
            Do(model.Post);
            // A successful post shows the message and collapses the share area; the last recorded
            // post's status must equal the composed text.
            Phone.WaitFor(() => MessageBox.Shown.Contains("Tweet was successful.") && model.ShareVisibility == Visibility.Collapsed);
            Assert.Equal(model.TextToPost, Web.Services.Posts.Last().Fields["status"]);

            // "RT:" is joined to the description with no space.
            Do(model.Retweet);
            Assert.Equal("RT:" + tweet.SocialActivity.Description, model.TextToPost);
            // The back key closes the share area instead of leaving the page, as the same-page
            // check confirms.
            Phone.Frame.PressBackKey();
            Phone.WaitFor(() => model.ShareVisibility == Visibility.Collapsed);
            Assert.Same(page, Phone.Frame.Content);

            // OpenAuthor and Email are checked through the last WebBrowserTask and
            // EmailComposeTask shown.
            Do(model.OpenAuthor);
            Assert.Equal("http://twitter.com/@" + ReaderTests.PageOwner.ScreenName, WebBrowserTask.Shown.URL);
            Do(model.Email);
            Assert.Contains(tweet.SocialActivity.ShortenedUrl, EmailComposeTask.Shown.Body);
            Assert.Equal("Shared: " + tweet.SocialActivity.Title, EmailComposeTask.Shown.Subject);
            // Steps to whichever neighbour exists, so the move never runs past either end of the
            // list.
            Do(index > 0 ? (Action)model.Previous : model.Next);
            Assert.Same(list[index > 0 ? index - 1 : index + 1], model.Activity);
        }

        [Fact]
        public void ReaderPageCommentsOnAFacebookPostAndLeavesAQueryItCannotRead()
        {
            ReaderConfiguration configuration;
            var repository = ReaderTests.NewReader(out configuration);
            ReaderTests.Post("Facebook", "post", new Dictionary<string, string> { { "message", "Page news" } });
            ReaderTests.Refresh(repository);
            Open<MainPage>("/Pages/MainPage.xaml");
            var post = repository.Activities.First(a => a.SocialActivity.FeedSource.Source == Source.Facebook);
            // This id is passed without URL encoding, and the list index is -1.
            var page = Open<ReaderPage>("/Pages/Reader/ReaderPage.xaml?source=Facebook&id=" + post.SocialActivity.Id + "&list=-1");
            var model = page.Model;
            Phone.WaitFor(() => model.Activity);
            // A Facebook post keeps comment, email, share and tweet instead of the Twitter reply
            // actions.
            Assert.Equal(new[] { "comment", "email", "next", "previous", "purchase", "share", "tweet" }, Bar(page));

            // As with Twitter, the first Comment signs in through another page and the second
            // opens the composer.
            Do(model.Comment);
            Phone.WaitFor(() => SecuritySettings.Instance.FacebookUserInfo != null && Phone.Frame.Content == page, 10000);
            Do(model.Comment);
            model.TextToPost = "Nice one";
            Do(model.Post);
            Phone.WaitFor(() => MessageBox.Shown.Contains("Post was successful."));
            var comment = Web.Services.Posts.Last();
            // The comment is recorded with kind "comment", the post's id in "post" and the text in
            // "message".
            Assert.Equal(new[] { "comment", post.SocialActivity.Id, "Nice one" }, new[] { comment.Kind, comment.Fields["post"], comment.Fields["message"] });

            // The reader page cannot read an unknown source: the frame first moves off the open
            // page, then returns to that same instance.
            Phone.Frame.Navigate(new Uri("/Pages/Reader/ReaderPage.xaml?source=Unknown", UriKind.Relative));
            Phone.WaitFor(() => Phone.Frame.Content != page);
            Phone.WaitFor(() => Phone.Frame.Content == page);
        }

        [Fact]
        public void SettingsPageShowsTheUsersSignsInAndSignsOutOnConfirmation()
        {
            ReaderConfiguration configuration;
            ReaderTests.NewReader(out configuration);
            Open<MainPage>("/Pages/MainPage.xaml");
            var page = Open<SettingsPage>("/Pages/Settings/SettingsPage.xaml");
            var model = page.Model;
            // Both accounts start signed out, because the constructor cleared them.
            Phone.WaitFor(() => model.TwitterUserId == SignedOut && model.FacebookUserId == SignedOut);

            Do(model.TwitterSignIn);
            // Twitter users show as "@" plus the screen name and Facebook users by name; each
            // sign-in returns to the same page.
            Phone.WaitFor(() => model.TwitterUserId == "@" + Web.Services.User.ScreenName && Phone.Frame.Content == page, 10000);
            Do(model.FacebookSignIn);
            Phone.WaitFor(() => model.FacebookUserId == Web.Services.User.Name && Phone.Frame.Content == page, 10000);

            // Signing in while signed in asks for confirmation: Cancel keeps the account, OK
            // removes it and shows the signed-out text again.
            MessageBox.Answer = MessageBoxResult.Cancel;
            Do(model.TwitterSignIn);
            // Exactly one message box, the confirmation, because the constructor emptied the list.
            Phone.WaitFor(() => MessageBox.Shown.Count == 1);
            Assert.NotNull(SecuritySettings.Instance.TwitterUserInfo);
            MessageBox.Answer = MessageBoxResult.OK;
            Do(model.TwitterSignIn);
            Phone.WaitFor(() => model.TwitterUserId == SignedOut);
            Assert.Null(SecuritySettings.Instance.TwitterUserInfo);
            Assert.Same(page, Phone.Frame.Content);
        }
    }
}
