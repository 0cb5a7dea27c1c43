// Test helper: an app's own repository, locator, view models and pages, as its XAML and classes
// would define them. A page builds its application bar, storyboard and panorama/pivot and takes
// its view model from the "Locator" resource, as a page's XAML binding does.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DalsaBex.BaseClasses;
using DalsaBex.Interfaces;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace DalsaBex.Tests
{
    /// <summary>
    /// Empty repository; the view models below take it both as their repository type argument and
    /// as a constructor argument.
    /// </summary>
    public class TestRepository : IBaseRepository
    {
    }

    /// <summary>
    /// Empty repository given to the locator as its first type argument, with TestRepository as the
    /// second.
    /// </summary>
    public class DesignTimeTestRepository : IBaseRepository
    {
    }

    public class TestLocator : TypedLocatorBase<DesignTimeTestRepository, TestRepository>
    {
        /// <summary>
        /// Each lifecycle override only appends its own name here and calls no base method, so a
        /// test can assert which callbacks ran and in what order.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public override void StartService(ApplicationServiceContext context) { Calls.Add("StartService"); }
        public override void Starting() { Calls.Add("Starting"); }
        public override void Started() { Calls.Add("Started"); }
        public override void Exiting() { Calls.Add("Exiting"); }
        public override void Exited() { Calls.Add("Exited"); }
        public override void StopService() { Calls.Add("StopService"); }
    }

    /// <summary>
    /// Application-bar item keys: the first three follow the order of the page's icon buttons, and
    /// About matches its single menu item.
    /// </summary>
    public enum Bar { Save, Delete, Add_Item, About }

    public enum Looks { Normal, Editing }

    public class ListViewModel : TypedViewModelBase<TestRepository>, IPanoramaOrPivotViewModel
    {
        /// <summary>Holds LoadViewModelData until set, so a test sees the page while it loads.</summary>
        public static readonly ManualResetEventSlim Gate = new ManualResetEventSlim(true);
        /// <summary>
        /// ControlName returns this value, and its default names the Panorama each page builds.
        /// Because it is static, a change made before a page is created holds for every instance
        /// until a test sets it back.
        /// </summary>
        public static string Control = "Pano";

        public readonly List<string> Log = new List<string>();
        /// <summary>
        /// Test switches that the overrides below copy into e.Cancel for back key, going back and
        /// going home. All start false unless a subclass sets one.
        /// </summary>
        public bool BackKeyCancels, CancelBack, CancelHome;
        /// <summary>
        /// When this is set, DelayedGoBack hands it the completion callback, so a test decides when
        /// the go-back finishes.
        /// </summary>
        public Action<Action> Delay;

        public ListViewModel(TestRepository repository, IDispatcher dispatcher, INavigation navigation)
            : base(repository, dispatcher, navigation)
        {
            // Starts empty, and every load appends another "one", so two loads leave two identical
            // entries.
            Items = new Group<string>("items", null);
        }

        public Group<string> Items { get; private set; }
        public string ControlName { get { return Control; } }

        public event EventHandler<DualParameterEventArgs<string, int?>> ShowPanoramaOrPivotItem;
        public event EventHandler<ParameterEventArgs<string>> HidePanoramaOrPivotItem;

        public override void LoadViewModelData(bool isFirstLoad)
        {
            base.LoadViewModelData(isFirstLoad);
            LoadingText = "Loading";
            // Records the argument and the thread. For example, a first load off the UI thread
            // logs "load True on worker", because a bool in string concatenation yields True or
            // False.
            Log.Add("load " + isFirstLoad + (Dispatcher.CheckAccess() ? " on UI" : " on worker"));
            // Waiting after LoadingText is set and before Items is touched means that while the
            // gate is held, LoadingText is assigned and Items is unchanged.
            Gate.Wait();
            Items.Add("one");
        }

        public override void ViewModelLoadComplete(bool isFirstLoad)
        {
            base.ViewModelLoadComplete(isFirstLoad);
            // Logged in the same format as the load entry, so a test can compare which thread each
            // phase ran on.
            Log.Add("complete " + isFirstLoad + (Dispatcher.CheckAccess() ? " on UI" : " on worker"));
        }

        public override void OnBackKeyPress(CancelEventArgs e) { Log.Add("back key"); e.Cancel = BackKeyCancels; }
        public override void GoingBack(CancelEventArgs e) { e.Cancel = CancelBack; }
        public override void GoingHome(CancelEventArgs e) { e.Cancel = CancelHome; }
        /// <summary>
        /// With no Delay set, the go-back completes synchronously inside this call.
        /// </summary>
        public override void DelayedGoBack(Action delayComplete) { if (Delay != null) Delay(delayComplete); else delayComplete(); }

        // What the app's view model does through the framework's protected members.
        public void Show(Bar item) { ShowApplicationBarItem(item); }
        public void Hide(Bar item) { HideApplicationBarItem(item); }
        public void Enable(Bar item) { EnableApplicationBarItem(item); }
        public void Disable(Bar item) { DisableApplicationBarItem(item); }
        public void Update(Bar item, string text, string icon = null) { UpdateApplicationBarItem(item, text, icon); }
        public void Begin(string storyboard, Action completed) { BeginStoryboard(storyboard, completed); }
        public void End(string storyboard) { EndStoryboard(storyboard); }
        /// <summary>
        /// Raises with the item name and an optional index, for example ShowItem("Second", null)
        /// for the Panorama's second named item.
        /// </summary>
        public void ShowItem(string name, int? index) { ShowPanoramaOrPivotItem.SafeRaise(this, name, index); }
        public void HideItem(string name) { HidePanoramaOrPivotItem.SafeRaise(this, name); }
    }

    public class HomeViewModel : ListViewModel
    {
        public HomeViewModel(TestRepository repository, IDispatcher dispatcher, INavigation navigation)
            : base(repository, dispatcher, navigation)
        {
            // Going home cancels by default here; a test clears CancelHome to let it proceed.
            CancelHome = true;
        }
    }

    public enum BarStates { Browsing, Editing }

    public class StateViewModel : ApplicationBarStateViewModelBase<TestRepository, BarStates, Bar>
    {
        public StateViewModel(TestRepository repository, IDispatcher dispatcher, INavigation navigation)
            : base(repository, dispatcher, navigation)
        {
            DefaultState = BarStates.Browsing;
            // Browsing lists Save as always true and Delete as following CanDelete, with no mode
            // function. Editing lists Delete and About as always true and supplies Minimized as
            // its mode. Add_Item appears in neither dictionary.
            StateDefinitions = new Dictionary<BarStates, ApplicationBarStateDefinition<BarStates, Bar>>
            {
                { BarStates.Browsing, new ApplicationBarStateDefinition<BarStates, Bar>(() => Visibility.Visible, null,
                    new Dictionary<Bar, Func<bool>> { { Bar.Save, () => true }, { Bar.Delete, () => CanDelete } }) },
                { BarStates.Editing, new ApplicationBarStateDefinition<BarStates, Bar>(() => Visibility.Visible, () => ApplicationBarMode.Minimized,
                    new Dictionary<Bar, Func<bool>> { { Bar.Delete, () => true }, { Bar.About, () => true } }) }
            };
        }

        /// <summary>
        /// Read only inside the Browsing Delete lambda, which reads the current value each time it
        /// is invoked rather than a copy taken at construction.
        /// </summary>
        public bool CanDelete { get; set; }
        public void Change(BarStates state) { ChangeApplicationBarState(state); }
        public void Refresh() { RefreshApplicationBarState(); }
    }

    /// <summary>A view model of the other application-bar API, as the social reader's are.</summary>
    public class ReaderStyleViewModel : ListViewModel, IApplicationBarViewModel
    {
        public ReaderStyleViewModel(TestRepository repository, IDispatcher dispatcher, INavigation navigation)
            : base(repository, dispatcher, navigation)
        {
        }

        public event EventHandler<ParameterEventArgs<string>> HideApplicationBarItemByName;
        public event EventHandler<ParameterEventArgs<string>> ShowApplicationBarItemByName;
        public event EventHandler<DualParameterEventArgs<string, bool>> EnableApplicationBarItemByName;
        /// <summary>
        /// The new modifier hides an inherited member of the same name, so code that sees the
        /// object as this type binds to this event.
        /// </summary>
        public new event EventHandler<TripleParameterEventArgs<string, string, string>> UpdateApplicationBarItemByName;

        /// <summary>
        /// The cast relies on a conversion from string to ParameterEventArgs&lt;string&gt;; the
        /// enable and update helpers pass their values as separate arguments instead.
        /// </summary>
        public void HideByName(string name) { Utilities.SafeRaise(HideApplicationBarItemByName, this, (ParameterEventArgs<string>)name); }
        public void ShowByName(string name) { Utilities.SafeRaise(ShowApplicationBarItemByName, this, (ParameterEventArgs<string>)name); }
        public void EnableByName(string name, bool enabled) { Utilities.SafeRaise(EnableApplicationBarItemByName, this, name, enabled); }
        public void UpdateByName(string name, string text, string icon) { Utilities.SafeRaise(UpdateApplicationBarItemByName, this, name, text, icon); }
    }

    public class TestPage<TViewModel> : BasePhonePage where TViewModel : ViewModelBase
    {
        /// <summary>The page State that the phone hands back to a page recreated after tombstoning.</summary>
        public static IDictionary<string, object> Restored;

        public TestPage()
        {
            // State is filled before the view model is fetched. Restored is static, so it also
            // fills every later page until a test clears it.
            if (Restored != null)
                foreach (var entry in Restored) State[entry.Key] = entry.Value;
            ApplicationBar = new ApplicationBar { IsVisible = false };
            foreach (var text in new[] { "Save", "Delete", "Add Item" })
                ApplicationBar.Buttons.Add(new ApplicationBarIconButton { Text = text, IconUri = new Uri("/Images/" + text + ".png", UriKind.Relative) });
            ApplicationBar.MenuItems.Add(new ApplicationBarMenuItem { Text = "About" });
            Resources["Fade"] = new Storyboard();
            var panel = new StackPanel();
            // The named items give ShowItem and HideItem names to pass: First and Second in the
            // Panorama, Third and Fourth in the Pivot.
            panel.Children.Add(new Panorama { Name = "Pano", Items = { new ContentControl { Name = "First" }, new ContentControl { Name = "Second" } } });
            panel.Children.Add(new Pivot { Name = "Pivot", Items = { new ContentControl { Name = "Third" }, new ContentControl { Name = "Fourth" } } });
            Content = panel;
            // Requires the application's resources to hold a LocatorBase under "Locator". The view
            // model comes from the locator rather than being constructed here.
            DataContext = ((LocatorBase)Application.Current.Resources["Locator"]).CurrentViewModel<TViewModel>();
        }

        /// <summary>
        /// Each counter is incremented only by its override below and counts per page instance.
        /// </summary>
        public int ViewModelLoadedCount, PageLoadedCount;

        protected override void OnViewModelLoaded()
        {
            ViewModelLoadedCount++;
        }

        protected override void OnPageLoaded()
        {
            PageLoadedCount++;
        }

        /// <summary>
        /// Casts DataContext at every read, so it reflects any later replacement of the context.
        /// </summary>
        public TViewModel Model { get { return (TViewModel)DataContext; } }
    }

    public class ListPage : TestPage<ListViewModel> { }
    public class SecondPage : TestPage<ListViewModel> { }
    public class HomePage : TestPage<HomeViewModel> { }
    public class StatePage : TestPage<StateViewModel> { }
    public class ReaderStylePage : TestPage<ReaderStyleViewModel> { }
}
