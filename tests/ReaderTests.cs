/*
 * Builds the reader as an app would and checks its repository. NewReader makes a new page owner
 * and search tag, a configuration of six sources and three filtered lists, clears saved settings
 * and installs a ReaderApp whose locator supplies the repository. Post records activity as the
 * current PageOwner through Web.Services, so it must follow NewReader; Refresh starts a refresh
 * and blocks until IsUpdatingChanged reports that updating has stopped. The tests cover refresh
 * order, caching and the update threshold, the parsers' fields and paging links, the list filters,
 * the trial and licence rules, and the design-time sample data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using DalsaBex.SocialReader;
using DalsaBex.SocialReader.Lists;
using DalsaBex.SocialReader.Lists.Filters;
using DalsaBex.SocialReader.Parsers;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using WebServices;
using Xunit;

namespace DalsaBex.Tests
{
    public class ReaderTests
    {
        /// <summary>The Facebook page and the Twitter search tag of the newest reader: new ones for each, so no test sees another's posts.</summary>
        public static Account PageOwner;
        /// <summary>
        /// Built from the owner's id, so the Twitter search source matches only tweets posted since
        /// this NewReader call.
        /// </summary>
        public static string Tag;

        /// <summary>The reader as an app configures it, with its stored settings and caches cleared.</summary>
        public static IRepository NewReader(out ReaderConfiguration configuration)
        {
            // Each call makes a new id, so a test sees only posts recorded after its own
            // NewReader.
            PageOwner = new Account { Id = Web.Services.NewId(), FirstName = "Example", LastName = "Page" };
            Tag = "#reader" + PageOwner.Id;
            // The 7 and 3 trial days give TrialExpiresOn and FullFunctionalityTrialExpiresOn; the
            // trial test edits this same object and the repository follows the changes.
            configuration = new ReaderConfiguration
            {
                TwitterApiKey = "reader-tw-app", TwitterSecret = "reader-tw-secret", FacebookApiId = "reader-fb-app", BitLyApiKey = "reader-bitly-key", BitLyUserName = "reader",
                TrialModeLengthInDays = 7, FullFunctionalityInTrialMode = true, FullFunctionalityTrialModeLengthInDays = 3,
                AdGacAppId = "6a1b2c3d-0000-4000-8000-000000000001", DisplayMode = "panorama"
            };
            // The order of the sources matters: parser tests read Sources[0] as the Facebook page
            // and Sources[1] as the Twitter search.
            configuration.Sources.Add(new SocialSource { Source = Source.Facebook, Name = "Page", Id = PageOwner.Id });
            configuration.Sources.Add(new SocialSource { Source = Source.Twitter, Name = "Search", Id = Tag });
            configuration.Sources.Add(new SocialSource { Source = Source.RSS, Name = "RSS blog", Id = "http://blog.example.com/rss.xml" });
            configuration.Sources.Add(new SocialSource { Source = Source.Atom, Name = "Atom blog", Id = "http://blog.example.com/atom.xml" });
            // "Gone" adds no activities in the refresh test, and "Later" is loaded only when a
            // refresh names it.
            configuration.Sources.Add(new SocialSource { Source = Source.RSS, Name = "Gone", Id = "http://blog.example.com/missing.xml" });
            configuration.Sources.Add(new SocialSource { Source = Source.RSS, Name = "Later", Id = "http://blog.example.com/rss.xml", OnDemand = true });
            var lists = new ActivityListFilter();
            // The types here match regardless of case, so this Social list takes the page post and
            // the tweet.
            lists.Filters.Add(new FilterBySource { ListName = "Social", Sources = { "facebook", "TWITTER" } });
            lists.Filters.Add(new FilterBySourceName { ListName = "Blogs", SourceNames = { "RSS blog", "Atom blog" } });
            // "Sea" is found in the source name "Search", so this list holds only the tweet.
            lists.Filters.Add(new FilterByNameContainsString { ListName = "Search", SearchString = "Sea" });
            configuration.Lists = lists;

            // Registers each configured key with its secret in Web.Services, so sign-in and link
            // shortening with these keys succeed.
            Web.Services.Keys["reader-tw-app"] = "reader-tw-secret";
            Web.Services.Keys["reader-fb-app"] = "reader-fb-secret";
            Web.Services.Keys["reader-bitly-key"] = "reader";
            // After clearing settings, an empty activity list is saved for each source, so no
            // activities from an earlier test are read back.
            ReaderSettings.Instance.ClearAllSettings();
            foreach (var source in configuration.Sources)
                ReaderSettings.Instance.SaveActivities(new SocialActivity[0], source);
            // The new ReaderApp becomes Application.Current; pages and the locator find
            // Configuration and Locator in its resources.
            var app = new ReaderApp { RootVisual = new PhoneApplicationFrame() };
            app.Resources["Configuration"] = configuration;
            var locator = new ViewModelLocator { Configuration = configuration };
            app.Resources["Locator"] = locator;
            return (IRepository)locator.Repository;
        }

        /// <summary>
        /// onDemand names sources marked OnDemand, such as "Later", that this refresh should also
        /// load.
        /// </summary>
        public static void Refresh(IRepository repository, params string[] onDemand)
        {
            var done = false;
            // done turns true on the change that reports IsUpdating false; the handler is attached
            // before Refresh so that change cannot be missed.
            EventHandler changed = (sender, e) => done = !repository.IsUpdating;
            repository.IsUpdatingChanged += changed;
            repository.Refresh(onDemand);
            Phone.WaitFor(() => done);
            // Detached so repeated calls on the same repository do not pile up handlers.
            repository.IsUpdatingChanged -= changed;
        }

        public static void Post(string network, string kind, Dictionary<string, string> fields)
        {
            Web.Services.Record(network, kind, new Token { Account = PageOwner }, fields);
        }

        [Fact]
        public void RefreshLoadsEachSourceIntoTheListsNewestFirstAndCachesIt()
        {
            ReaderConfiguration configuration;
            var repository = NewReader(out configuration);
            Post("Facebook", "post", new Dictionary<string, string> { { "message", "Page news" } });
            Post("Twitter", "status", new Dictionary<string, string> { { "status", "Reading with " + Tag } });
            var changes = new List<bool>();
            var loaded = new List<string>();
            repository.IsUpdatingChanged += (sender, e) => changes.Add(repository.IsUpdating);
            repository.SocialFeedLoaded += (sender, e) => loaded.Add(e.Parameter1.FeedSource.Name);
            Refresh(repository);

            // One refresh raises IsUpdatingChanged exactly twice.
            Assert.Equal(new[] { true, false }, changes);
            var activities = repository.Activities.Select(a => a.SocialActivity).ToList();
            // Sorting by a rank (Page 0, Search 1, Atom blog 2, RSS blog 3) makes the check ignore
            // how sources interleave by time.
            Assert.Equal(new[] { "Page", "Search", "Atom blog", "RSS blog", "RSS blog" }, activities.Select(a => a.FeedSource.Name).OrderBy(n => n == "Atom blog" ? 2 : n == "RSS blog" ? 3 : n == "Page" ? 0 : 1));
            Assert.Equal(activities.OrderByDescending(a => a.TimeStamp), activities);
            Assert.Equal(5, loaded.Count);
            // Social has the page post and the tweet (2), Blogs the Atom post and both RSS posts
            // (3), Search only the tweet (1).
            Assert.Equal(new[] { 2, 3, 1 }, repository.FilteredLists.Select(l => l.Activities.Count));
            Assert.Equal("Search", repository.FilteredLists[2].Activities.Single().SocialActivity.FeedSource.Name);
            var wrapper = (SocialActivityWrapper)repository.Activities[0];
            Assert.Equal(repository.FullFunctionalityVisibility, wrapper.FullFunctionalityVisibility);
            Assert.Equal(repository.TrialPeriodOverVisibility, wrapper.TrialModeOverVisibility);

            // Within the threshold nothing is downloaded; after it, only what is new, and on demand the named source.
            Post("Facebook", "post", new Dictionary<string, string> { { "message", "Later news" } });
            // The threshold has not passed, so the new post is not fetched. With it set to 0, the
            // next refresh gets it and the two posts of "Later": 5 + 1 + 2 = 8.
            Refresh(repository);
            Assert.Equal(5, repository.Activities.Count);
            repository.UpdateThresholdInMilliseconds = 0;
            Refresh(repository, "Later");
            Assert.Contains(repository.Activities, a => a.SocialActivity.Description == "Later news");
            Assert.Equal(8, repository.Activities.Count);

            // A new repository on the same configuration reads back the cached activities with the
            // same ids, but without shortened URLs.
            var restarted = new RunTimeRepository { Configuration = configuration };
            Assert.Equal(repository.Activities.Select(a => a.SocialActivity.Id).OrderBy(id => id), restarted.Activities.Select(a => a.SocialActivity.Id).OrderBy(id => id));
            Assert.DoesNotContain(restarted.Activities, a => a.SocialActivity.HasShortenedUrl);
        }

        [Fact]
        public void ParsersReadEachFeedsFields()
        {
            ReaderConfiguration configuration;
            var repository = NewReader(out configuration);
            // For a link post, name becomes the Title and message the Description; link, picture
            // and description form one Link enclosure.
            Post("Facebook", "link", new Dictionary<string, string> { { "message", "See this" }, { "name", "A link" }, { "link", "http://blog.example.com/2011/06/first" },
                { "description", "The first post" }, { "picture", "http://blog.example.com/pic.jpg?w=1&h=2" } });
            // Quotes and the ampersand must survive parsing unchanged.
            Post("Twitter", "status", new Dictionary<string, string> { { "status", "Tom & Jerry's \"show\" " + Tag } });
            Refresh(repository);
            var activities = repository.Activities.Select(a => a.SocialActivity).ToList();

            var link = activities.First(a => a.FeedSource.Name == "Page");
            Assert.Equal("A link", link.Title);
            Assert.Equal("See this", link.Description);
            var enclosure = link.Enclosures.Single();
            Assert.Equal(EnclosureOptions.Link, enclosure.Type);
            Assert.Equal("http://blog.example.com/pic.jpg?w=1&h=2", enclosure.ImageUrl);
            Assert.Equal("The first post", enclosure.Caption);
            // After parsing, the Facebook source stores paging links: until= for older posts and
            // since= for refreshing.
            Assert.StartsWith("https://graph.facebook.com/" + PageOwner.Id + "/posts?until=", ReaderSettings.Instance.RetrieveMoreLink(configuration.Sources[0]));
            Assert.StartsWith("https://graph.facebook.com/" + PageOwner.Id + "/posts?since=", ReaderSettings.Instance.RetrieveRefreshLink(configuration.Sources[0]));
            // A last page without paging still gives its posts and keeps the links.
            var lastPage = new MemoryStream(Encoding.UTF8.GetBytes("{\"data\":[{\"id\":\"7_1\",\"message\":\"Last\",\"created_time\":\"2011-06-13T08:00:00+0000\"}]}"));
            // A page with data but no paging object still yields its posts, and the stored links
            // stay as they were.
            Assert.Equal("Last", new FacebookParser<SocialActivity>().Parse(configuration.Sources[0], lastPage).Single().Description);
            Assert.StartsWith("https://graph.facebook.com/" + PageOwner.Id + "/posts?until=", ReaderSettings.Instance.RetrieveMoreLink(configuration.Sources[0]));

            var tweet = activities.First(a => a.FeedSource.Name == "Search");
            Assert.Equal("Tom & Jerry's \"show\" " + Tag, tweet.Description);
            Assert.Equal("@" + PageOwner.ScreenName, tweet.Author);
            // Twitter stores since_id for refreshing and max_id for older posts.
            Assert.Contains("since_id=", ReaderSettings.Instance.RetrieveRefreshLink(configuration.Sources[1]));
            Assert.Contains("max_id=", ReaderSettings.Instance.RetrieveMoreLink(configuration.Sources[1]));

            var atom = activities.Single(a => a.FeedSource.Name == "Atom blog");
            // The expected description keeps its trailing space.
            Assert.Equal(new[] { "tag:blog.example.com,2011:post-7", "http://blog.example.com/atom/7", "Atom post", "A post from the Atom feed " },
                new[] { atom.Id, atom.Url, atom.Title, atom.Description });
            // Compared in UTC so the local time zone does not matter.
            Assert.Equal(new DateTime(2011, 6, 15, 10, 0, 0, DateTimeKind.Utc), atom.TimeStamp.ToUniversalTime());

            var rss = activities.Where(a => a.FeedSource.Name == "RSS blog").ToList();
            // The RSS posts come newest first.
            Assert.Equal(new[] { "http://blog.example.com/?p=2", "http://blog.example.com/2011/06/first" }, rss.Select(a => a.Id));
            Assert.Equal(new DateTime(2011, 6, 14, 14, 0, 0, DateTimeKind.Utc), rss[0].TimeStamp.ToUniversalTime());
            Assert.Equal("First post", rss[1].Title);
        }

        [Fact]
        public void ListFiltersDecideByTypeNameAndText()
        {
            // Only the source type and name are set, which is all these filters read.
            var tweet = new SocialActivity { FeedSource = new SocialSource { Source = Source.Twitter, Name = "Search" } };
            // Type matching ignores case and accepts a single type or a list of types.
            Assert.True(new SourceType { Type = "twitter" }.IncludeInList(tweet));
            Assert.False(new SourceType { Types = { "RSS", "Atom" } }.IncludeInList(tweet));
            Assert.True(new SourceName { Names = { "Blog", "Search" } }.IncludeInList(tweet));
            // Name matching is case sensitive, so "search" does not match "Search".
            Assert.False(new SourceName { Name = "search" }.IncludeInList(tweet));
            Assert.True(new NameContainsString { SearchString = "ear" }.IncludeInList(tweet));
            Assert.False(new FilterBySource { Source = "rss" }.IncludeInList(tweet));
            // A FilterBySourceName with no names rejects everything, and a null activity is
            // rejected.
            Assert.False(new FilterBySourceName().IncludeInList(tweet));
            Assert.False(new FilterByNameContainsString { SearchString = "Blog" }.IncludeInList(null));
        }

        [Fact]
        public void TrialFollowsTheLicenceAndTheConfiguredLengths()
        {
            ReaderConfiguration configuration;
            var repository = NewReader(out configuration);
            var firstRun = repository.FirstRun;
            // FirstRun is stored, so a second repository returns the same date.
            Assert.Equal(firstRun, new RunTimeRepository().FirstRun);
            // Expiry is FirstRun plus the configured days: 7 for the trial, 3 for full
            // functionality.
            Assert.Equal(firstRun.AddDays(7), repository.TrialExpiresOn);
            Assert.Equal(firstRun.AddDays(3), repository.FullFunctionalityTrialExpiresOn);
            Assert.True(repository.IsInTrialMode && repository.IsInTrialPeriod && repository.IsInFullFunctionalityTrialMode && repository.IsInFullMode);
            Assert.Equal(new[] { Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible },
                new[] { repository.FullFunctionalityVisibility, repository.LimitedFunctionalityVisibility, repository.TrialPeriodOverVisibility, repository.AdsVisibility });
            Assert.Equal(Guid.Parse(configuration.AdGacAppId), repository.AdGacAppId);
            Assert.True(repository.TwitterEnabled && repository.FacebookEnabled && repository.BitlyEnabled);

            // The repository reads the configuration each time, so these changes take effect on
            // the same repository.
            configuration.FullFunctionalityInTrialMode = false;
            Assert.Equal(new[] { Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed },
                new[] { repository.FullFunctionalityVisibility, repository.LimitedFunctionalityVisibility, repository.TrialPeriodOverVisibility });
            // A zero-day trial is over at once, so the trial-over state replaces limited
            // functionality.
            configuration.TrialModeLengthInDays = 0;
            Assert.False(repository.IsInTrialPeriod);
            Assert.Equal(new[] { Visibility.Collapsed, Visibility.Visible }, new[] { repository.LimitedFunctionalityVisibility, repository.TrialPeriodOverVisibility });
            // Full functionality lies inside the trial period, however long it is configured.
            configuration.FullFunctionalityInTrialMode = true;
            configuration.FullFunctionalityTrialModeLengthInDays = 30;
            // A 30-day full-functionality length still cannot outlast the zero-day trial.
            Assert.False(repository.IsInFullFunctionalityTrialMode || repository.IsInFullMode);
            Assert.Equal(new[] { Visibility.Collapsed, Visibility.Visible }, new[] { repository.FullFunctionalityVisibility, repository.TrialPeriodOverVisibility });
            configuration.TwitterSecret = null;
            // Twitter needs the secret as well as the key.
            Assert.False(repository.TwitterEnabled);

            var trial = typeof(LicenseInformation).GetField("trial", BindingFlags.NonPublic | BindingFlags.Static);
            // With the trial field false the repository is in full mode, out of trial and without
            // ads; finally restores true for later tests.
            trial.SetValue(null, false);
            try
            {
                Assert.True(repository.IsInFullMode && !repository.IsInTrialMode);
                Assert.Equal(new[] { Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed },
                    new[] { repository.FullFunctionalityVisibility, repository.TrialPeriodOverVisibility, repository.AdsVisibility });
            }
            finally
            {
                trial.SetValue(null, true);
            }
        }

        [Fact]
        public void AtDesignTimeTheSampleActivitiesFillTheThreeLists()
        {
            // IsInDesignTool is static, so it is reset in finally. While it is set, the locator's
            // repository holds six sample activities, two in each list.
            DesignerProperties.IsInDesignTool = true;
            try
            {
                var repository = (IRepository)new ViewModelLocator().Repository;
                Assert.Equal(6, repository.Activities.Count);
                Assert.Equal(new[] { 2, 2, 2 }, repository.FilteredLists.Select(l => l.Activities.Count));
            }
            finally
            {
                DesignerProperties.IsInDesignTool = false;
            }
        }
    }
}
