/*
 * Exercises BasePhonePage and its view-model base through test pages and the Phone helper, which
 * opens pages in a frame and runs work on the UI thread. The tests cover background loading with a
 * progress indicator, ApplicationBar control by item name or by bar state, visual states and
 * storyboards, Panorama and Pivot items, back-key, GoBack and GoHome handling, and the lifetime of
 * locators. Several tests set a static on a test page or view model and clear it in finally,
 * because those statics outlive the test and would change what later pages do.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DalsaBex.ApplicationServices;
using DalsaBex.BaseClasses;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Xunit;

namespace DalsaBex.Tests
{
    public class PageFrameworkTests
    {
        [Fact]
        public void APageLoadsItsViewModelShowsProgressAndFollowsItsBar()
        {
            Phone.NewApp();
            // Resetting Gate holds the view model's load on its worker, so the loading indicator
            // can be observed before any data arrives.
            ListViewModel.Gate.Reset();
            var page = Phone.Open<ListPage>();
            var vm = page.Model;
            var indicator = Phone.WaitFor(() => SystemTray.GetProgressIndicator(page));
            Phone.WaitFor(() => indicator.IsVisible && indicator.Text == "Loading");
            Assert.Equal(0, page.ViewModelLoadedCount);

            ListViewModel.Gate.Set();
            Phone.WaitForLog(vm, "complete True on UI");
            // The load runs on a worker thread and completion runs back on the UI thread;
            // ViewModelLoadedCount rises only after completion.
            Assert.Equal("load True on worker", vm.Log[0]);
            Assert.Equal(1, Phone.OnUI(() => page.ViewModelLoadedCount));
            Assert.False(indicator.IsVisible);
            Assert.True(vm.Items.HasItems);

            Assert.False(page.ApplicationBar.IsVisible);
            vm.ApplicationBarVisibility = Visibility.Visible;
            vm.ApplicationBarMode = ApplicationBarMode.Minimized;
            // The bar follows the view model's ApplicationBarVisibility and ApplicationBarMode at
            // once; these asserts do not wait.
            Assert.True(page.ApplicationBar.IsVisible);
            Assert.Equal(ApplicationBarMode.Minimized, page.ApplicationBar.Mode);
            vm.ChangePageState(Looks.Editing);

            // Navigating away saves the bar's visibility and the visual states in the page's State...
            Phone.Open<SecondPage>();
            Assert.Equal(Visibility.Visible, page.State["__ApplicationBar__"]);
            // ...which a page recreated with that State (after tombstoning) restores on its first load.
            ListPage.Restored = page.State;
            try
            {
                var restored = Phone.Open<ListPage>();
                Phone.WaitForLog(restored.Model, "complete True on UI");
                Assert.Equal(Looks.Editing, restored.Model.CurrentState<Looks>());
                Assert.Equal("Editing", Phone.OnUI(() => restored.CurrentVisualState));
                Assert.True(Phone.OnUI(() => restored.ApplicationBar.IsVisible));
            }
            finally { ListPage.Restored = null; }

            var current = (ListPage)Phone.Frame.Content;
            current.Model.BackKeyCancels = true;
            // With BackKeyCancels set, the view model logs the back key and the frame stays on the
            // same page; once it is cleared, the back key returns to SecondPage, the entry below
            // in the back stack.
            Phone.Frame.PressBackKey();
            Phone.WaitForLog(current.Model, "back key");
            Assert.Same(current, Phone.OnUI(() => Phone.Frame.Content));
            current.Model.BackKeyCancels = false;
            Phone.Frame.PressBackKey();
            Phone.WaitFor(() => Phone.Frame.Content is SecondPage);
        }

        static string[] Texts(System.Collections.IList items)
        {
            // Bar items are read inside Phone.OnUI because they belong to the UI thread, and the
            // array is built there so that no enumeration happens off it.
            return Phone.OnUI(() => items.Cast<IApplicationBarMenuItem>().Select(i => i.Text).ToArray());
        }

        static IApplicationBarMenuItem Item(ListPage page, string text)
        {
            // Single throws when no item, or more than one item, has that text.
            return page.ApplicationBarItems.Single(i => i.Text == text);
        }

        [Fact]
        public void TheViewModelChangesBarItemsByName()
        {
            Phone.NewApp();
            var page = Phone.Open<ListPage>();
            var vm = page.Model;
            Phone.WaitForLog(vm, "complete True on UI");

            vm.Hide(Bar.Save);
            vm.Hide(Bar.Add_Item);
            vm.Hide(Bar.About);
            // Hidden buttons and menu items leave the bar's collections entirely instead of
            // staying as disabled entries.
            Assert.Equal(new[] { "Delete" }, Texts(page.ApplicationBar.Buttons));
            Assert.Empty(Texts(page.ApplicationBar.MenuItems));
            vm.Disable(Bar.Add_Item);
            vm.Show(Bar.Add_Item);
            vm.Show(Bar.About);
            // Show appends a returning button after those still present, so Add Item now follows
            // Delete; the Disable applied while it was hidden survives Show.
            Assert.Equal(new[] { "Delete", "Add Item" }, Texts(page.ApplicationBar.Buttons));
            Assert.Equal(new[] { "About" }, Texts(page.ApplicationBar.MenuItems));
            Assert.False(Item(page, "Add Item").IsEnabled);
            vm.Enable(Bar.Add_Item);
            vm.Disable(Bar.About);
            Assert.True(Item(page, "Add Item").IsEnabled);
            Assert.False(Item(page, "About").IsEnabled);

            vm.Update(Bar.Add_Item, "New", "/Images/New.png");
            // An Update without an icon keeps the button's previous icon, and Update also renames
            // a menu item.
            vm.Update(Bar.Delete, "Remove");
            vm.Update(Bar.About, "Help");
            var buttons = page.ApplicationBar.Buttons.Cast<IApplicationBarIconButton>().ToArray();
            Assert.Equal("New", buttons[1].Text);
            Assert.Equal("/Images/New.png", buttons[1].IconUri.OriginalString);
            Assert.Equal("Remove", buttons[0].Text);
            Assert.Equal("/Images/Delete.png", buttons[0].IconUri.OriginalString);
            Assert.Equal(new[] { "Help" }, Texts(page.ApplicationBar.MenuItems));
        }

        [Fact]
        public void BarStatesApplyTheirDefinitionsAndComeBackAfterNavigation()
        {
            Phone.NewApp();
            var page = Phone.Open<StatePage>();
            var vm = page.Model;
            Assert.Equal(new[] { "Save" }, Texts(page.ApplicationBar.Buttons));
            Assert.Empty(Texts(page.ApplicationBar.MenuItems));
            Assert.Equal(Visibility.Visible, vm.ApplicationBarVisibility);
            Assert.Equal(ApplicationBarMode.Default, page.ApplicationBar.Mode);
            vm.CanDelete = true;
            // Refresh re-applies the current bar state after CanDelete changes, which brings
            // Delete onto the bar.
            vm.Refresh();
            Assert.Equal(new[] { "Save", "Delete" }, Texts(page.ApplicationBar.Buttons));

            // A state change replaces buttons, menu items and mode together: Editing shows only
            // Delete, the About menu item and a minimised bar.
            vm.Change(BarStates.Editing);
            Assert.Equal(new[] { "Delete" }, Texts(page.ApplicationBar.Buttons));
            Assert.Equal(new[] { "About" }, Texts(page.ApplicationBar.MenuItems));
            Assert.Equal(ApplicationBarMode.Minimized, page.ApplicationBar.Mode);

            Phone.Open<SecondPage>();
            // As with ListPage, Restored feeds the saved State to the next StatePage, which comes
            // back in Editing rather than in its initial state.
            StatePage.Restored = page.State;
            try
            {
                var restored = Phone.Open<StatePage>();
                Assert.Equal(new[] { "Delete" }, Texts(restored.ApplicationBar.Buttons));
                Assert.Equal(ApplicationBarMode.Minimized, restored.ApplicationBar.Mode);
            }
            finally { StatePage.Restored = null; }
        }

        [Fact]
        public void TheOtherBarApiActsOnTheBarToo()
        {
            Phone.NewApp();
            var page = Phone.Open<ReaderStylePage>();
            var vm = page.Model;
            Phone.WaitForLog(vm, "complete True on UI");
            // These calls name items by a lower-case key instead of the Bar enumeration, and
            // ShowByName puts Save back at the end of the buttons.
            vm.HideByName("save");
            Assert.Equal(new[] { "Delete", "Add Item" }, Texts(page.ApplicationBar.Buttons));
            vm.ShowByName("save");
            Assert.Equal(new[] { "Delete", "Add Item", "Save" }, Texts(page.ApplicationBar.Buttons));
            vm.EnableByName("about", false);
            Assert.False(page.ApplicationBar.MenuItems.Cast<IApplicationBarMenuItem>().Single().IsEnabled);
            vm.UpdateByName("delete", "Remove", "/Images/Remove.png");
            Assert.Equal("Remove", Texts(page.ApplicationBar.Buttons)[0]);
        }

        [Fact]
        public void VisualStatesChangeOnlyOnAChangeAndStoryboardsRun()
        {
            Phone.NewApp();
            var page = Phone.Open<ListPage>();
            var vm = page.Model;
            vm.ChangePageState(Looks.Editing);
            Phone.WaitFor(() => page.CurrentVisualState == "Editing");
            Assert.Equal(Looks.Editing, vm.CurrentState<Looks>());
            Phone.OnUI(() => VisualStateManager.GoToState(page, "Elsewhere", false));
            vm.ChangePageState(Looks.Editing);
            vm.ChangePageState(DefaultPageStates.Base);
            Assert.Equal("Base", Phone.OnUI(() => page.CurrentVisualState));
            // Base belongs to DefaultPageStates, so the view model's Looks state stays Editing
            // while the page shows Base.
            Assert.Equal(Looks.Editing, vm.CurrentState<Looks>());

            var fade = (Storyboard)page.FindName("Fade");
            var completed = false;
            // Begin runs on the UI thread; the storyboard's completion invokes the action, and End
            // leaves the storyboard Stopped.
            Phone.OnUI(() => { vm.Begin("Fade", () => completed = true); return 0; });
            Phone.WaitFor(() => completed);
            vm.End("Fade");
            Assert.Equal(ClockState.Stopped, fade.GetCurrentState());
            // For a name the page does not have, the action is not run, so completed keeps its
            // true value.
            vm.Begin("Missing", () => completed = false);
            Assert.True(Phone.OnUI(() => completed));
        }

        [Fact]
        public void APanoramaOrPivotItemIsHiddenAndShownAgain()
        {
            Phone.NewApp();
            var panorama = (Panorama)Phone.Open<ListPage>().FindName("Pano");
            var vm = ((ListPage)Phone.Frame.Content).Model;
            var second = panorama.Items[1];
            vm.HideItem("Second");
            Phone.WaitFor(() => panorama.Items.Count == 1);
            // ShowItem puts the item back at the given index and makes it the Panorama's default
            // item.
            vm.ShowItem("Second", 0);
            Phone.WaitFor(() => panorama.DefaultItem == second);
            Assert.Same(second, panorama.Items[0]);

            // Control switches which named control the list view model works on, so SecondPage
            // uses its Pivot; finally restores the default.
            ListViewModel.Control = "Pivot";
            try
            {
                var page = Phone.Open<SecondPage>();
                var pivot = (Pivot)page.FindName("Pivot");
                var third = pivot.Items[0];
                page.Model.HideItem("Third");
                // With no index, the item comes back at position 1 instead of its former 0 and
                // becomes the Pivot's selected item.
                page.Model.ShowItem("Third", null);
                Phone.WaitFor(() => pivot.SelectedItem == third);
                Assert.Same(third, pivot.Items[1]);
            }
            finally { ListViewModel.Control = "Pano"; }
        }

        /// <summary>
        /// The NotifyBase context loads no data, and Changes counts every property notification the
        /// page receives.
        /// </summary>
        public class PlainPage : BasePhonePage
        {
            public int Changes;
            public PlainPage() { DataContext = new NotifyBase(); }
            protected override void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e) { Changes++; }
        }

        [Fact]
        public void APageWhoseViewModelLoadsNoDataJoinsItOnce()
        {
            Phone.NewApp();
            var page = Phone.Open<PlainPage>();
            Phone.Open<SecondPage>();
            Phone.Frame.PressBackKey();
            Phone.WaitFor(() => Phone.Frame.Content == page);
            ((NotifyBase)page.DataContext).RaisePropertyChanged("Title");
            // A single counted notification after leaving the page and coming back shows the
            // handler was attached once, not once per visit.
            Assert.Equal(1, page.Changes);
        }

        [Fact]
        public void GoBackAndGoHomeCanBeCancelledOrDelayed()
        {
            Phone.NewApp();
            var home = Phone.Open<HomePage>();
            Phone.WaitForLog(home.Model, "complete True on UI");
            var list = Phone.Open<ListPage>();
            var second = Phone.Open<SecondPage>();
            var navigation = second.Model.Navigation;
            // BackStack lists the newest entry first.
            Assert.Equal(new[] { "ListPage.xaml", "HomePage.xaml" }, navigation.BackStack.Select(e => e.Source.OriginalString.Split('/').Last()));
            Assert.Same(Phone.Frame, Utilities.RootFrame);
            Assert.IsType<TestRepository>(second.Model.Repository);
            // The test body runs off the UI thread, so the page's dispatcher reports no access.
            Assert.True(second.Model.Dispatcher.CheckAccess() == false);

            second.Model.CancelBack = true;
            // With CancelBack set, GoBack returns false and stays put; with Delay set, it returns
            // true but navigates only once the action handed to Delay is called.
            Assert.False(second.Model.GoBack());
            second.Model.CancelBack = false;
            Action delayed = null;
            second.Model.Delay = done => delayed = done;
            Assert.True(second.Model.GoBack());
            Assert.Same(second, Phone.OnUI(() => Phone.Frame.Content));
            delayed();
            Phone.WaitFor(() => Phone.Frame.Content == list);
            // The list page that is returned to logs complete False, whereas newly opened pages
            // log True.
            Phone.WaitForLog(list.Model, "complete False on UI");

            second = Phone.Open<SecondPage>();
            Phone.WaitForLog(second.Model, "complete True on UI");
            list.Model.Log.Clear();
            Assert.True(second.Model.GoHome());
            Phone.WaitFor(() => Phone.Frame.Content == home && !home.Model.IsNavigatingHome);
            // GoHome passes through the list page on its way home; that page is marked cancelled
            // and starts no load.
            Assert.True(list.PageCancelled);
            Assert.DoesNotContain(list.Model.Log, entry => entry.StartsWith("load"));
            // The home page that stopped going home is loaded in full on its next visit.
            Phone.Open<SecondPage>().Model.GoBack();
            // A PageLoadedCount of 2 shows that the home page ran its full load again on this
            // visit.
            Phone.WaitFor(() => home.PageLoadedCount == 2);

            var next = Phone.Open<SecondPage>();
            Phone.WaitForLog(next.Model, "complete True on UI");
            Assert.Single(next.Model.Navigation.BackStack);
            // RemoveBackEntry drops the only entry, so CanGoBack turns false.
            next.Model.Navigation.RemoveBackEntry();
            Assert.Empty(next.Model.Navigation.BackStack);
            Assert.False(next.Model.Navigation.CanGoBack);
        }

        [Fact]
        public void LocatorsPickTheirRepositoryAndFollowTheAppsLifetime()
        {
            var app = Phone.NewApp();
            var locator = (TestLocator)app.Resources["Locator"];
            Assert.IsType<TestRepository>(locator.Repository);
            // IsInDesignTool is a static, so it is set only around creating one locator and is
            // reset in finally before anything else reads it.
            DesignerProperties.IsInDesignTool = true;
            try { Assert.IsType<DesignTimeTestRepository>(new TestLocator().Repository); }
            finally { DesignerProperties.IsInDesignTool = false; }

            app.ApplicationLifetimeObjects.Add(new LocatorApplicationService());
            app.Start();
            app.Exit();
            // The service forwards each lifetime call to the locator, which records them in this
            // order around Start and Exit.
            Assert.Equal(new[] { "StartService", "Starting", "Started", "Exiting", "Exited", "StopService" }, locator.Calls);
        }
    }
}
