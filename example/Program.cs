// The example: plays the phone's part (the stand-in Application with its theme resources and root
// frame), then, for each part, creates the real classes, sets them going and prints what they did.
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using DalsaBex.ApplicationServices;
using DalsaBex.BaseClasses;
using DalsaBex.Interfaces;
using DalsaBex.Social;
using DalsaBex.Social.Implementations;
using DalsaBex.SocialReader;
using DalsaBex.SocialReader.Lists;
using DalsaBex.WindowsPhone.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace DalsaBex.Example
{
    // The app's own repository, locator, view model, page and settings, as its XAML and classes would be.
    public class ExampleRepository : IBaseRepository
    {
    }

    /// <summary>
    /// Gives the base locator an ExampleRepository as its Repository; ItemPage finds an instance of
    /// this class under the "Locator" application resource and asks it for the current
    /// ExampleViewModel.
    /// </summary>
    public class ExampleLocator : LocatorBase
    {
        public ExampleLocator()
        {
            Repository = new ExampleRepository();
        }
    }

    /// <summary>
    /// Names the two buttons that ItemPage adds to its bar, in the same order: Refresh, then Share.
    /// </summary>
    public enum ItemBar { Refresh, Share }

    public enum ItemBarStates { Loading, Ready }

    /// <summary>
    /// Defines a view model whose bar moves from Loading to Ready. It reads its Id from the
    /// navigation parameter, sets LoadingText while loading, and switches the bar once the load
    /// completes.
    /// </summary>
    public class ExampleViewModel : ApplicationBarStateViewModelBase<ExampleRepository, ItemBarStates, ItemBar>
    {
        public ExampleViewModel(ExampleRepository repository, IDispatcher dispatcher, INavigation navigation)
            : base(repository, dispatcher, navigation)
        {
            // Loading passes null for the button conditions. Ready gives Refresh a condition that
            // is always true and Share one that holds only once Id is non-null, so Share depends
            // on the navigation parameter having arrived.
            DefaultState = ItemBarStates.Loading;
            StateDefinitions = new Dictionary<ItemBarStates, ApplicationBarStateDefinition<ItemBarStates, ItemBar>>
            {
                { ItemBarStates.Loading, new ApplicationBarStateDefinition<ItemBarStates, ItemBar>(() => Visibility.Visible, null, null) },
                { ItemBarStates.Ready, new ApplicationBarStateDefinition<ItemBarStates, ItemBar>(() => Visibility.Visible, null,
                    new Dictionary<ItemBar, Func<bool>> { { ItemBar.Refresh, () => true }, { ItemBar.Share, () => Id != null } }) }
            };
        }

        public string Id { get; private set; }

        /// <summary>
        /// Id is read after the base call, using the same x =&gt; x.Id selector that Main uses to
        /// build the parameter. An Item with Id "42" therefore yields Id "42".
        /// </summary>
        public override void OnNavigatedTo(NavigationEventArgs navigationEventArgs, NavigationContext context, IDictionary<string, object> state, bool firstLoad)
        {
            base.OnNavigatedTo(navigationEventArgs, context, state, firstLoad);
            Id = Navigation.FindParameterValue<Item, string>(context, x => x.Id, s => s);
        }

        /// <summary>
        /// The 100 ms sleep keeps the load running long enough for Main's WaitFor, which polls
        /// every 10 ms, to observe IsLoading as true before it turns false.
        /// </summary>
        public override void LoadViewModelData(bool isFirstLoad)
        {
            base.LoadViewModelData(isFirstLoad);
            LoadingText = "Loading item " + Id;
            Thread.Sleep(100);
        }

        /// <summary>
        /// The bar is switched to Ready before the base completion runs, so Main's second print
        /// already shows the Ready buttons.
        /// </summary>
        public override void ViewModelLoadComplete(bool isFirstLoad)
        {
            ChangeApplicationBarState(ItemBarStates.Ready);
            base.ViewModelLoadComplete(isFirstLoad);
        }
    }

    public class ItemPage : BasePhonePage
    {
        public ItemPage()
        {
            // The page creates its own bar with Refresh and Share, then takes its view model from
            // the "Locator" resource. Main must therefore store a locator there before navigating
            // to this page.
            ApplicationBar = new ApplicationBar();
            ApplicationBar.Buttons.Add(new ApplicationBarIconButton { Text = "Refresh" });
            ApplicationBar.Buttons.Add(new ApplicationBarIconButton { Text = "Share" });
            DataContext = ((ExampleLocator)Application.Current.Resources["Locator"]).CurrentViewModel<ExampleViewModel>();
        }
    }

    // The reader app's reader page, with the application bar that the reader's view model switches.
    public class ReaderPage : BasePhonePage
    {
        public ReaderPage()
        {
            ApplicationBar = new ApplicationBar();
            // Adds eleven buttons, one per text, in this order; Bar prints them back in the same
            // order.
            foreach (var text in new[] { "previous", "next", "comment", "share", "email", "tweet", "retweet", "reply", "reply all", "ok", "cancel" })
                ApplicationBar.Buttons.Add(new ApplicationBarIconButton { Text = text });
            // The cast is to LocatorBase rather than ExampleLocator, because by the time this page
            // opens, Main has replaced the "Locator" resource with a ViewModelLocator.
            DataContext = ((LocatorBase)Application.Current.Resources["Locator"]).CurrentViewModel<ExampleReaderViewModel>();
        }

        public ExampleReaderViewModel Model { get { return (ExampleReaderViewModel)DataContext; } }
    }

    public class ExampleReaderViewModel : DalsaBex.SocialReader.Pages.Reader.ReaderPageViewModelBase
    {
        public ExampleReaderViewModel(IRepository repository, IDispatcher dispatcher, INavigation navigation) : base(repository, dispatcher, navigation) { }

        /// <summary>
        /// Showing the bar here only sets ApplicationBarVisibility to Visible.
        /// </summary>
        protected override void ShowApplicationBar() { ApplicationBarVisibility = Visibility.Visible; }
    }

    public class Item
    {
        public string Id { get; set; }
    }

    /// <summary>
    /// LastRun is kept under the setting key "LastRun". Main treats a null from the getter as
    /// meaning there was no earlier run.
    /// </summary>
    public class ExampleSettings : DalsaBex.Settings.ApplicationSettings
    {
        public string LastRun
        {
            get { return RetrieveSetting<string>("LastRun"); }
            set { WriteSetting("LastRun", value); }
        }
    }

    public static class Program
    {
        public static void Main()
        {
            // The phone: the app with its resources and root frame (the host starts it below).
            var app = new Application { RootVisual = new PhoneApplicationFrame() };

            // 001: a page navigated to with a parameter loads its view model, which switches the page's bar.
            app.Resources["Locator"] = new ExampleLocator();
            // Navigation goes through a fresh ExampleLocator's view model, while the page later
            // takes its own view model from the locator stored in the app resources.
            var frame = Utilities.RootFrame;
            new ExampleLocator().CurrentViewModel<ExampleViewModel>().Navigation.Navigate(typeof(ItemPage), NavigationParameter<Item, string>.Create(new Item { Id = "42" }, x => x.Id));
            // Each WaitFor in Main polls without a time limit, so a step that never succeeds halts
            // the example at that point.
            var page = WaitFor(() => frame.Content as ItemPage);
            var viewModel = (ExampleViewModel)page.DataContext;
            // The first wait ends while IsLoading is true, so the print shows the bar in its
            // Loading state. The second wait ends only once IsLoading turns false again.
            WaitFor(() => viewModel.IsLoading ? viewModel : null);
            Console.WriteLine("001 navigated to {0}; bar while loading: [{1}]", frame.CurrentSource, Bar(page));
            WaitFor(() => viewModel.IsLoading ? null : viewModel);
            Console.WriteLine("001 loaded item {0} ({1}); bar now: [{2}]", viewModel.Id, viewModel.LoadingText, Bar(page));

            // 001: the remote file cache, listed in the app's lifetime objects, fetches a file when the app starts.
            var remote = Path.Combine(Path.GetTempPath(), "dalsabex-example.txt");
            // The temp file's contents include the current time, so each run's cached text differs
            // and shows that a fresh fetch happened.
            File.WriteAllText(remote, "fetched at " + DateTime.Now.ToString("T"));
            var cache = new RemoteToLocalFileManagerService();
            cache.Files.Add(new RemoteFileInfo { Name = "example", RemoteFileUri = new Uri(remote).AbsoluteUri });
            var fetched = new ManualResetEvent(false);
            cache.FileUpdated += (s, e) => fetched.Set();
            app.ApplicationLifetimeObjects.Add(cache);
            app.Start();
            // The wait gives up after 10 seconds and carries on regardless, in which case the read
            // below may find no cached file.
            fetched.WaitOne(10000);
            using (var reader = new StreamReader(cache["example"].OpenFileStream()))
                Console.WriteLine("001 cached {0} as {1}: {2}", cache["example"].RemoteFileUri, cache["example"].CachedFile, reader.ReadToEnd());

            // 002: the emulator's watcher reports its first positions; a short route is watched and
            // the resolver gives the address of the position that has one.
            var watcher = GeoWatcher.Utilities.PickDeviceGeoPositionWatcher();
            // PositionChanged handlers add to the list under a lock, since position reports may
            // arrive on a thread other than Main's.
            var seen = new List<GeoCoordinate>();
            watcher.StatusChanged += (s, e) => Console.WriteLine("002 watcher {0}", e.Status);
            watcher.PositionChanged += (s, e) => { lock (seen) seen.Add(e.Position.Location); };
            watcher.Start();
            // Waits until at least two positions have arrived; only the first two are compared.
            // The distance is printed in kilometres with two decimals.
            WaitFor(() => seen.Count >= 2 ? seen : null);
            watcher.Stop();
            Console.WriteLine("002 first positions {0}, {1} and {2}, {3}: {4:F2} km apart", seen[0].Latitude, seen[0].Longitude,
                seen[1].Latitude, seen[1].Longitude, GeoWatcher.Utilities.DistanceBetweenTwoPoints(seen[0], seen[1]));
            // Defines a two-point route, each point with a 100 ms timeout; the route is stopped
            // 150 ms after it starts.
            var route = new GeoWatcher.TimerGeoPositionWatcher(new[]
            {
                new GeoWatcher.GeoEvent { Latitude = -37.998352, Longitude = 145.023596, Timeout = TimeSpan.FromMilliseconds(100) },
                new GeoWatcher.GeoEvent { Latitude = -37.998152, Longitude = 145.013596, Timeout = TimeSpan.FromMilliseconds(100) }
            });
            var resolver = GeoWatcher.Utilities.PickAddressResolver();
            route.PositionChanged += (s, e) =>
            {
                // Unknown addresses print "no address" instead of the first address line and the
                // city.
                var address = resolver.ResolveAddress(e.Position.Location);
                Console.WriteLine("002 at {0}, {1}: {2}", e.Position.Location.Latitude, e.Position.Location.Longitude,
                    address.IsUnknown ? "no address" : address.AddressLine1 + ", " + address.City);
            };
            route.Start();
            Thread.Sleep(150);
            route.Stop();

            // 003: the social networks as the app starts (signed in where an earlier run saved a profile).
            foreach (ISocial network in new ISocial[] { new Twitter(), new Facebook(), new BitLy() })
                Console.WriteLine("003 {0}: authenticated {1}, can post {2}", network.Network, network.IsAuthenticated, network.CanPost);

            // 003: the web-services stand-in, in-process, stands in for the networks; sign in to Twitter
            // (its pages approve at once and show the PIN) and post through it.
            var services = new WebServices.Services(0, Path.Combine(AppContext.BaseDirectory, "Feeds"));
            // Keys maps an API key to its secret. The Twitter client below is given the same pair,
            // so the in-process services accept its calls.
            services.Install();
            services.Keys["example-key"] = "example-secret";
            var twitter = new Twitter { ApiKey = "example-key", ApiSecret = "example-secret" };
            // One AutoResetEvent serves sign-in, posting and the later refresh. Each Set releases
            // a single WaitOne, so every wait needs its own Set, and each wait times out after 10
            // seconds.
            var done = new AutoResetEvent(false);
            twitter.AuthenticationCompleted += (s, e) => { Console.WriteLine("003 Twitter signed in {0} as @{1}", e.Parameter1, twitter.Profile.DisplayName); done.Set(); };
            // The printed status is the "status" field of the last post the services recorded,
            // which is the text that actually reached them.
            twitter.PostCompleted += (s, e) => { Console.WriteLine("003 Twitter posted {0}: \"{1}\"", e.Parameter1, services.Posts.Last().Fields["status"]); done.Set(); };
            twitter.Authenticate(new WebBrowser());
            done.WaitOne(10000);
            twitter.Post("Hello from the example");
            done.WaitOne(10000);

            // 004: an HTML text becomes an element tree of text blocks, runs, links and images.
            var block = new HtmlTextBlock { Text = "<p>Hello <b>bold</b> world</p><a href=\"http://example.com/\">a link</a> for @dalsabex" };
            // Describe turns the control tree built from the HTML into one line of text.
            Console.WriteLine("004 built: {0}", Describe(block.Content));

            // 005: the setting kept from the run before (if any), then this run's written in its place.
            Console.WriteLine("005 last run {0}", new ExampleSettings().LastRun ?? "never");
            // The object is created only to run the LastRun setter, which stores this run's time
            // for the next run.
            new ExampleSettings { LastRun = DateTime.Now.ToString("s") };

            // 006: the reader as an app configures it: a Twitter search on the web-services stand-in and
            // two blogs from its folder, in two lists; one refresh, then the lists with their activities.
            services.Keys["example-bitly-key"] = "example";
            // The filters that follow put the Twitter source in a "Social" list and the RSS and
            // Atom sources in a "Blogs" list.
            var configuration = new ReaderConfiguration { TrialModeLengthInDays = 7, Lists = new ActivityListFilter(), TwitterApiKey = "example-key",
                TwitterSecret = "example-secret", BitLyApiKey = "example-bitly-key", BitLyUserName = "example" };
            configuration.Sources.Add(new SocialSource { Source = Source.Twitter, Name = "Search", Id = "example" });
            configuration.Sources.Add(new SocialSource { Source = Source.RSS, Name = "RSS blog", Id = "http://blog.example.com/rss.xml" });
            configuration.Sources.Add(new SocialSource { Source = Source.Atom, Name = "Atom blog", Id = "http://blog.example.com/atom.xml" });
            ((ActivityListFilter)configuration.Lists).Filters.Add(new FilterBySource { ListName = "Social", Source = "Twitter" });
            ((ActivityListFilter)configuration.Lists).Filters.Add(new FilterBySource { ListName = "Blogs", Sources = { "RSS", "Atom" } });
            app.Resources["Configuration"] = configuration;
            var locator = new ViewModelLocator { Configuration = configuration };
            app.Resources["Locator"] = locator;
            var repository = (IRepository)locator.Repository;
            // Sets done when IsUpdating turns false, so the wait below ends when the refresh
            // finishes.
            repository.IsUpdatingChanged += (s, e) => { if (!repository.IsUpdating) done.Set(); };
            repository.Refresh();
            done.WaitOne(10000);
            // Each list prints its activities as a yyyy-MM-dd date followed by the title, joined
            // by "; ".
            foreach (var list in repository.FilteredLists)
                Console.WriteLine("006 list {0}: {1}", list.ListName, string.Join("; ", list.Activities.Select(a => a.SocialActivity.TimeStamp.ToString("yyyy-MM-dd") + " " + a.SocialActivity.Title)));
            Console.WriteLine("006 in trial {0}, trial ends {1:yyyy-MM-dd}", repository.IsInTrialMode, repository.TrialExpiresOn);

            // 006: open the first blog post in the reader (its link shortened through bit.ly), then tweet about it: with
            // no Twitter account stored (the stand-in's tokens last one run), the reader signs in first.
            DalsaBex.Security.SecuritySettings.Instance.TwitterUserInfo = null;
            // Takes the first activity of the second filtered list, index 1, which is the same
            // list that the &list=1 in the URI names. The activity's Id is escaped because it is
            // placed in the query string.
            var first = repository.FilteredLists[1].Activities[0].SocialActivity;
            frame.Navigate(new Uri("/Pages/Reader/ReaderPage.xaml?source=" + first.FeedSource.Source + "&id=" + Uri.EscapeDataString(first.Id) + "&list=1", UriKind.Relative));
            var readerPage = WaitFor(() => frame.Content as ReaderPage);
            // Waits until the reader has loaded the activity and its shortened URL, so the print
            // shows the short link.
            WaitFor(() => readerPage.Model.Activity != null && readerPage.Model.Activity.SocialActivity.HasShortenedUrl ? readerPage : null);
            Console.WriteLine("006 reading \"{0}\" ({1}); bar: [{2}]", first.Title, first.ShortenedUrl, Bar(readerPage));
            // Tweet runs on the dispatcher, not on Main's thread. The next wait ends once a
            // Twitter user is stored and the frame is back on the reader page.
            Deployment.Current.Dispatcher.BeginInvoke(readerPage.Model.Tweet);
            WaitFor(() => DalsaBex.Security.SecuritySettings.Instance.TwitterUserInfo != null && frame.Content == readerPage ? readerPage : null);
            // With a user now stored, a second Tweet goes on to compose, the text is appended, and
            // Post sends it. Main then waits for a message box to report the outcome.
            Deployment.Current.Dispatcher.BeginInvoke(() => { readerPage.Model.Tweet(); readerPage.Model.TextToPost += "is worth a read"; readerPage.Model.Post(); });
            WaitFor(() => MessageBox.Shown.Count > 0 ? MessageBox.Shown : null);
            Console.WriteLine("006 signed in as @{0}; {1} The stand-in holds \"{2}\"", DalsaBex.Security.SecuritySettings.Instance.TwitterUserInfo.ScreenName,
                MessageBox.Shown.Last(), services.Posts.Last().Fields["status"]);

            app.Exit();
        }

        /// <summary>
        /// Turns controls into text by recursing into StackPanel children. For a TextBlock it lists
        /// only its Run inlines, marking bold ones, so runs "Hello " and bold "bold" give
        /// TextBlock("Hello " + bold "bold"). Any other control gives just its type name.
        /// </summary>
        private static string Describe(object element)
        {
            var panel = element as StackPanel;
            if (panel != null) return "StackPanel[" + string.Join(", ", panel.Children.Select(Describe)) + "]";
            var text = element as TextBlock;
            if (text != null)
                return "TextBlock(" + string.Join(" + ", text.Inlines.OfType<Run>().Select(r => (r.FontWeight.Equals(FontWeights.Bold) ? "bold " : "") + "\"" + r.Text + "\"")) + ")";
            var link = element as HyperlinkButton;
            if (link != null) return "HyperlinkButton(" + link.Content + " -> " + link.NavigateUri + ")";
            return element.GetType().Name;
        }

        private static string Bar(BasePhonePage page)
        {
            // The buttons are cast to IApplicationBarMenuItem to read their Text.
            return string.Join(", ", page.ApplicationBar.Buttons.Cast<IApplicationBarMenuItem>().Select(b => b.Text));
        }

        /// <summary>
        /// Polls the function every 10 ms until it returns non-null, with no timeout. The class
        /// constraint lets null mean "not yet", so callers turn a condition into "object or null".
        /// </summary>
        private static T WaitFor<T>(Func<T> value) where T : class
        {
            T result;
            while ((result = value()) == null)
                Thread.Sleep(10);
            return result;
        }
    }
}
