// The example: plays the phone's part (the stand-in Application with its theme resources and root
// frame), then, for each part, creates the real classes, sets them going and prints what they did.
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using DalsaBex.BaseClasses;
using DalsaBex.Interfaces;
using DalsaBex.Social;
using DalsaBex.Social.Implementations;
using DalsaBex.WindowsPhone.Controls;
using Microsoft.Phone.Controls;

namespace DalsaBex.Example
{
    // The app's own repository, locator, view model, page and settings, as its XAML and classes would be.
    public class ExampleRepository : IBaseRepository
    {
    }

    public class ExampleLocator : LocatorBase
    {
        public ExampleLocator()
        {
            Repository = new ExampleRepository();
        }
    }

    public class ExampleViewModel : TypedViewModelBase<ExampleRepository>
    {
        public ExampleViewModel(ExampleRepository repository, IDispatcher dispatcher, INavigation navigation)
            : base(repository, dispatcher, navigation)
        {
        }
    }

    public class ItemPage : PhoneApplicationPage
    {
    }

    public class Item
    {
        public string Id { get; set; }
    }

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
            // The phone: the app with its resources and root frame, started by the host.
            var app = new Application { RootVisual = new PhoneApplicationFrame() };
            app.Start();

            // 001: a view model from the locator navigates to a page, which reads the parameter back.
            var viewModel = new ExampleLocator().CurrentViewModel<ExampleViewModel>();
            viewModel.Navigation.Navigate(typeof(ItemPage), NavigationParameter<Item, string>.Create(new Item { Id = "42" }, x => x.Id));
            var page = WaitFor(() => Utilities.RootFrame.Content as ItemPage);
            Console.WriteLine("001 navigated to {0}, Id = {1}", Utilities.RootFrame.CurrentSource,
                viewModel.Navigation.FindParameterValue<Item, string>(page.NavigationContext, x => x.Id, s => s));

            // 002: the emulator's position watcher reports its first position.
            var watcher = GeoWatcher.Utilities.PickDeviceGeoPositionWatcher();
            watcher.PositionChanged += (s, e) => Console.WriteLine("002 position {0}, {1}", e.Position.Location.Latitude, e.Position.Location.Longitude);
            watcher.Start();
            watcher.Stop();

            // 003: the social networks, before anyone signs in.
            foreach (ISocial network in new ISocial[] { new Twitter(), new Facebook(), new BitLy() })
                Console.WriteLine("003 {0}: authenticated {1}, can post {2}", network.Network, network.IsAuthenticated, network.CanPost);

            // 004: an HTML text becomes text blocks and links.
            var block = new HtmlTextBlock { Text = "<b>Hello</b> from <a href=\"http://example.com/\">a link</a>" };
            Console.WriteLine("004 built a {0}, links: {1}", block.Content.GetType().Name, string.Join(", ", block.Links.Select(l => l.Url)));

            // 005: a setting written and read back.
            new ExampleSettings { LastRun = DateTime.Now.ToString("s") };
            Console.WriteLine("005 last run {0}", new ExampleSettings().LastRun);

            app.Exit();
        }

        private static T WaitFor<T>(Func<T> value) where T : class
        {
            T result;
            while ((result = value()) == null)
                Thread.Sleep(10);
            return result;
        }
    }
}
