// Test helper: a reader app's own parts, as its XAML and classes would define them: the app class
// (whose assembly app-relative links name), its pages with their application bars, and its view
// models built on the reader's bases.
using System;
using System.Collections.Generic;
using System.Windows;
using DalsaBex.BaseClasses;
using DalsaBex.Interfaces;
using DalsaBex.SocialReader;
using DalsaBex.SocialReader.Pages.Main;
using DalsaBex.SocialReader.Pages.Reader;
using DalsaBex.SocialReader.Pages.Settings;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace DalsaBex.Tests
{
    public class ReaderApp : Application
    {
    }

    /// <summary>
    /// Each page builds its own application bar and takes its view model from the locator, so
    /// Application.Current must already hold a LocatorBase under "Locator" (Phone.NewApp sets one)
    /// before a page is constructed.
    /// </summary>
    public class ReaderAppPage<TViewModel> : BasePhonePage where TViewModel : ViewModelBase
    {
        public ReaderAppPage()
        {
            ApplicationBar = new ApplicationBar();
            // Buttons are added in this array's order, and each icon path is built from its text,
            // e.g. "reply all" gives "/Images/reply all.png".
            foreach (var text in new[] { "previous", "next", "comment", "share", "email", "tweet", "retweet", "reply", "reply all", "ok", "cancel" })
                ApplicationBar.Buttons.Add(new ApplicationBarIconButton { Text = text, IconUri = new Uri("/Images/" + text + ".png", UriKind.Relative) });
            ApplicationBar.MenuItems.Add(new ApplicationBarMenuItem { Text = "purchase" });
            // The view model comes from the locator's CurrentViewModel for TViewModel.
            DataContext = ((LocatorBase)Application.Current.Resources["Locator"]).CurrentViewModel<TViewModel>();
        }

        /// <summary>
        /// The cast throws if DataContext has been set to something other than a TViewModel.
        /// </summary>
        public TViewModel Model { get { return (TViewModel)DataContext; } }
    }

    public class MainViewModel : MainPageViewModelBase
    {
        /// <summary>
        /// Keeps every activity handed to AddingSocialActivity, in call order, duplicates included.
        /// </summary>
        public readonly List<SocialActivity> Added = new List<SocialActivity>();

        public MainViewModel(IRepository repository, IDispatcher dispatcher, INavigation navigation) : base(repository, dispatcher, navigation) { }

        protected override void AddingSocialActivity(SocialActivity newActivity) { Added.Add(newActivity); }
    }

    public class ReaderViewModel : ReaderPageViewModelBase
    {
        public ReaderViewModel(IRepository repository, IDispatcher dispatcher, INavigation navigation) : base(repository, dispatcher, navigation) { }

        /// <summary>
        /// Showing the bar only sets ApplicationBarVisibility.
        /// </summary>
        protected override void ShowApplicationBar() { ApplicationBarVisibility = Visibility.Visible; }
    }

    public class MainPage : ReaderAppPage<MainViewModel> { }
    public class ReaderPage : ReaderAppPage<ReaderViewModel> { }
    /// <summary>
    /// Settings uses the reader's base view model as it is, with no subclass.
    /// </summary>
    public class SettingsPage : ReaderAppPage<SettingsPageViewModelBase> { }
    /// <summary>
    /// Unlike the other pages, this one has no application bar and no locator view model.
    /// </summary>
    public class AboutPage : PhoneApplicationPage { }
}
