/*
 * Binds a Windows Phone page to the view model in its DataContext. On the first navigation the
 * page subscribes to whichever view-model interfaces that object implements and turns their events
 * into UI changes: visual states, storyboards, application bar items and panorama or pivot items.
 * Navigation and back-key calls are passed to the IPageViewModel. Data loading runs on a
 * thread-pool thread and waits on pageHasLoaded, which the Loaded handler sets, before it finishes
 * on the dispatcher. Hidden application bar items and panorama or pivot items are kept by name so
 * they can be shown again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Resources;
using DalsaBex.Interfaces;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace DalsaBex.BaseClasses
{
    /// <summary>
    /// Subclasses get two virtual hooks: OnPageLoaded runs at the end of Loaded, and
    /// OnViewModelLoaded runs after data loading finishes. ViewModelPropertyChanged can be
    /// overridden to react to more view model properties.
    /// </summary>
    public class BasePhonePage : PhoneApplicationPage
    {
        #region Fields
        /// <summary>
        /// Panorama or pivot items taken out by HidePanoOrPivotItemByName, keyed by the name passed
        /// in, so ShowPanoramaOrPivotItem can put the same object back.
        /// </summary>
        private readonly IDictionary<string, object> removedItems = new Dictionary<string, object>();
        /// <summary>
        /// Application bar items taken off the bar by HideApplicationBarItemByName, keyed by their
        /// lowercased text; the show and enable handlers look here first.
        /// </summary>
        private readonly Dictionary<string, IApplicationBarMenuItem> removedApplicationBarItems = new Dictionary<string, IApplicationBarMenuItem>();
        /// <summary>
        /// Starts unset and is set in PageLoaded; nothing in this class resets it, so after the
        /// first Loaded every WaitOne returns at once.
        /// </summary>
        private readonly ManualResetEvent pageHasLoaded = new ManualResetEvent(false);

        /// <summary>
        /// Resolved once, on the first navigation, from the control name the
        /// IPanoramaOrPivotViewModel gives; it stays null when the DataContext does not implement
        /// that interface.
        /// </summary>
        private ItemsControl panoOrPivot;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Loaded is hooked here so pageHasLoaded is set even when it fires before a background
        /// load reaches its wait.
        /// </summary>
        public BasePhonePage()
        {
            ApplicationBarItems = new List<IApplicationBarMenuItem>();
            IsFirstLoad = true;
            Loaded += PageLoaded;
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// A list used to overcome the WP7 weirdness where
        /// the ApplicationBar's menu and icon buttons are stored in
        /// two separate lists, but are accessed using the same
        /// type and indexer.
        /// </summary>
        public List<IApplicationBarMenuItem> ApplicationBarItems { get; set; }
        /// <summary>
        /// Gets the dictionary used to store removed application bar items by name.
        /// </summary>
        protected IDictionary<string, IApplicationBarMenuItem> RemovedApplicationBarItems
        {
            get { return removedApplicationBarItems; }
        }
        /// <summary>
        /// Using this flag actually cancels the rest of the page Loading operations.
        /// There are situations where we don't want the low quality threads to actually do
        /// any preparation, such as when we are about to navigate Home.
        /// </summary>
        public bool PageCancelled { get; set; }
        /// <summary>
        /// True until the first data load completes on the dispatcher, or until the end of the
        /// first OnNavigatedTo when the DataContext is not an IDataLoadingViewModel. It limits
        /// event subscriptions and state restoring to the first load.
        /// </summary>
        protected bool IsFirstLoad { get; private set; }
        #endregion Properties

        #region Protected Methods
        /// <summary>
        /// Returns null when the DataContext is null or does not implement TViewModel, so one
        /// DataContext can be checked for several interfaces.
        /// </summary>
        protected TViewModel ViewModel<TViewModel>() where TViewModel : class
        {
            return DataContext as TViewModel;
        }
        #endregion Protected Methods

        #region Overrides
        /// <summary>
        /// Runs in this order: subscribe on the first load, make the root frame visible, restore
        /// visual states, forward the call to the view model, then either go home or start the data
        /// load. The view model's OnNavigatedTo sees IsFirstLoad before the load can clear it.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            IPageViewModel vm = ViewModel<IPageViewModel>();

            // Handlers are attached only on the first load, so navigating back to the same page
            // instance does not add them a second time.
            if (IsFirstLoad)
            {
                var notifyingViewModel = ViewModel<INotifyPropertyChanged>();
                if (notifyingViewModel != null)
                    notifyingViewModel.PropertyChanged += ViewModelPropertyChanged;

                if (vm != null)
                {
                    vm.StateChanged += ViewModelStateChanged;

                    vm.RunStoryboard += RunStoryboard;
                    vm.StopStoryboard += StopStoryboard;

                    vm.ShowHideApplicationBarItemByName += ShowHideApplicationBarItemByName;
                    vm.ApplicationBarItemIsEnabledByName += ApplicationBarItemIsEnabledByName;
                    vm.UpdateApplicationBarItemByName += UpdateApplicationBarItemByName;
                }

                var applicationBarVM = ViewModel<IApplicationBarViewModel>();
                if (applicationBarVM != null)
                {
                    applicationBarVM.HideApplicationBarItemByName += HideApplicationBarItemByName;
                    applicationBarVM.ShowApplicationBarItemByName += ShowApplicationBarItemByName;
                    applicationBarVM.EnableApplicationBarItemByName += EnableApplicationBarItemByName;
                    applicationBarVM.UpdateApplicationBarItemByName += UpdateApplicationBarItemByName;
                }

                IPanoramaOrPivotViewModel panoramaOrPivotVM = ViewModel<IPanoramaOrPivotViewModel>();
                if (panoramaOrPivotVM != null)
                {
                    // The result is null when no element has that name or the element is not an
                    // ItemsControl.
                    panoOrPivot = FindName(panoramaOrPivotVM.ControlName) as ItemsControl;
                    panoramaOrPivotVM.HidePanoramaOrPivotItem += HidePanoramaOrPivotItem;
                    panoramaOrPivotVM.ShowPanoramaOrPivotItem += ShowPanoramaOrPivotItem;
                }
            }

            // Compatibility with page transition
            var rf = Utilities.RootFrame;
            // A root frame left transparent by a page transition becomes visible again, unless the
            // view model is going home; in that case it stays hidden while GoHome runs.
            if (rf != null && rf.Opacity <= 0)
                if (vm == null || !vm.IsNavigatingHome)
                    rf.Opacity = 1;

            // This only acts on the first load, before the view model's OnNavigatedTo runs.
            RestoreControlStates(State);

            // If the associated ViewModel object is not null, then invoke
            // its OnNavigatedTo method
            vm.ExecuteIfNotNull(() => vm.OnNavigatedTo(e, NavigationContext, State, IsFirstLoad));

            // When going home, GoHome is queued behind the Loaded wait and the method returns.
            // Data loading, and the reset of IsFirstLoad, never happen for this navigation.
            PageCancelled = vm != null && vm.IsNavigatingHome;
            if (PageCancelled)
            {
                ThreadPool.QueueUserWorkItem((obj) =>
                {
                    // This blocks a pool thread until Loaded fires; GoHome is then called on that
                    // pool thread, not on the dispatcher.
                    pageHasLoaded.WaitOne();
                    vm.GoHome();
                });

                return;
            }

            var vmLoading =
                DataContext as IDataLoadingViewModel;

            // The view model is passed as the work item's state object and cast back inside the
            // thread.
            if (vmLoading != null)
            {
                // Start a thread to handle the Model/ViewModel construction of this page
                ThreadPool.QueueUserWorkItem((obj) =>
                {
                    var loadingViewModel = obj as IDataLoadingViewModel;
                    // LoadViewModelData runs off the UI thread, so it can do slow work without
                    // blocking page rendering.
                    if (loadingViewModel != null)
                        loadingViewModel.LoadViewModelData(IsFirstLoad);

                    // Defer UI thread execution until the page has finished loading
                    pageHasLoaded.WaitOne();

                    // Completion is marshalled to the UI thread because it shows the application
                    // bar and runs subclass code that touches controls.
                    Dispatcher.BeginInvoke(new Action<IDataLoadingViewModel>((viewModel) =>
                    {
                        viewModel.ViewModelLoadComplete(IsFirstLoad);

                        // Exceptions from OnViewModelLoaded and DisplayApplicationBar are
                        // swallowed. Either way, finally clears IsFirstLoad, so later navigations
                        // skip subscribing and restoring.
                        try
                        {
                            OnViewModelLoaded();

                            if(vm != null && vm.ApplicationBarVisibility == Visibility.Visible)
                                DisplayApplicationBar();
                        }
                        catch
                        { }
                        finally
                        {
                            IsFirstLoad = false;
                        }

                    }), loadingViewModel);
                }, vmLoading);
            }
            else
                IsFirstLoad = false;
        }

        private void DisplayApplicationBar()
        {
            if (ApplicationBar != null) ApplicationBar.IsVisible = true;
        }

        /// <summary>
        /// Reads the "__VisualState__" entry of the given dictionary as name-to-state pairs and
        /// applies each state without transitions. It does nothing after the first load or when the
        /// entry is absent.
        /// </summary>
        public void RestoreControlStates(IDictionary<string, object> stateDictionary)
        {
            // On the first load, put the page back into the visual states its view model saved.
            var states = stateDictionary.SafeDictionaryValue<string, object, Dictionary<string, string>>("__VisualState__");
            if (IsFirstLoad && states != null)
                foreach (var state in states.Values)
                    VisualStateManager.GoToState(this, state, false);
        }
        #endregion Overrides

        #region Private Methods
        /// <summary>
        /// The event is set first so that waiting background threads can go on even if later steps
        /// throw.
        /// </summary>
        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            pageHasLoaded.Set();

            SetupBindings();

            // The bar's buttons and menu items are captured once, while the list is empty. Items
            // later removed from the bar can then still be found by ShowApplicationBarItemByName
            // and ApplicationBarItemIsEnabledByName. Union also drops any item present in both
            // collections.
            if (ApplicationBarItems.Count == 0)
            {
                if (ApplicationBar != null)
                {
                    if (ApplicationBar.Buttons.Count > 0 || ApplicationBar.MenuItems.Count > 0)
                        ApplicationBarItems.AddRange(ApplicationBar.Buttons.OfType<IApplicationBarMenuItem>().Union(ApplicationBar.MenuItems.OfType<IApplicationBarMenuItem>()));
                }
            }

            // A cancelled page skips the subclass hook because it is about to navigate home.
            if (PageCancelled) return;

            OnPageLoaded();
        }

        /// <summary>
        /// Creates a system tray progress indicator bound to a loading view model. It does nothing
        /// in the designer, when the DataContext is not an IDataLoadingViewModel, or when
        /// SystemTray.ProgressIndicator already has an indicator.
        /// </summary>
        private void SetupBindings()
        {
            if (DesignerProperties.IsInDesignTool) return;

            var vmLoading =
                DataContext as IDataLoadingViewModel;

            if (vmLoading == null) return;

            ProgressIndicator indicator = SystemTray.ProgressIndicator;

            if (indicator != null) return;

            indicator = new ProgressIndicator();
            SystemTray.SetProgressIndicator(this, indicator);


            // Visibility and indeterminate mode are both bound to IsLoading.IsTrue, so an
            // indeterminate bar shows exactly while loading; the text comes from LoadingText.
            Binding binding = new Binding("IsLoading.IsTrue") { Source = vmLoading };
            BindingOperations.SetBinding(indicator, ProgressIndicator.IsVisibleProperty, binding);

            binding = new Binding("IsLoading.IsTrue") { Source = vmLoading };
            BindingOperations.SetBinding(indicator, ProgressIndicator.IsIndeterminateProperty, binding);

            binding = new Binding("LoadingText") { Source = vmLoading };
            BindingOperations.SetBinding(indicator, ProgressIndicator.TextProperty, binding);
        }

        /// <summary>
        /// Only ApplicationBarVisibility and ApplicationBarMode are handled; other property names
        /// are ignored, and nothing changes while the page has no ApplicationBar.
        /// </summary>
        protected virtual void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ApplicationBarVisibility")
            {
                var vm = ViewModel<IPageViewModel>();

                if (vm != null && ApplicationBar != null)
                {
                    if (vm.ApplicationBarVisibility == Visibility.Visible)
                        DisplayApplicationBar();
                    else
                        HideApplicationBar();

                }
            }
            else if (e.PropertyName == "ApplicationBarMode")
            {
                var vm = ViewModel<IPageViewModel>();

                if (vm != null && ApplicationBar != null)
                {
                    if (ApplicationBar != null)
                        ApplicationBar.Mode = vm.ApplicationBarMode;
                }
            }
        }

        /// <summary>
        /// Called on the UI thread after ViewModelLoadComplete and before the application bar is
        /// shown; only pages whose DataContext is an IDataLoadingViewModel get it.
        /// </summary>
        protected virtual void OnViewModelLoaded()
        {
        }

        /// <summary>
        /// Called at the end of each Loaded event unless PageCancelled is set.
        /// </summary>
        protected virtual void OnPageLoaded()
        {
        }

        private void HideApplicationBar()
        {
            if (ApplicationBar != null) ApplicationBar.IsVisible = false;
        }

        /// <summary>
        /// Handles the VisualStateChange event of the ViewModel, and reroutes
        /// it so that the VisualStateManager interacts with the control
        /// on the Dispatcher thread.
        /// </summary>
        private void ViewModelStateChanged(object sender, DualParameterEventArgs<string, bool> e)
        {
            this.DoThreadSafeAction(() =>
            {
                string state = e.Parameter1;
                bool immediate = e.Parameter2;

                VisualStateManager.GoToState(this, state, immediate);
            });
        }

        /// <summary>
        /// The name is lowercased and underscores become spaces, so "Save_All" matches an item
        /// whose text is "Save all". Icon buttons are searched before menu items, and the first
        /// match wins. A new icon applies only to buttons, only when it is not null, and as a
        /// relative Uri. Only items currently on the bar are searched.
        /// </summary>
        private void UpdateApplicationBarItemByName(object sender, TripleParameterEventArgs<string, string, string> e)
        {
            if (ApplicationBar != null)
            {
                string itemName = e.Parameter1.ToLower().Replace("_", " ");
                string updatedText = e.Parameter2;
                string updatedIcon = e.Parameter3;

                foreach (IApplicationBarIconButton item in ApplicationBar.Buttons)
                {
                    if (item.Text.ToLower() == itemName)
                    {
                        item.Text = updatedText;
                        if (updatedIcon != null)
                            item.IconUri = new Uri(updatedIcon, UriKind.Relative);

                        return;
                    }
                }

                foreach (IApplicationBarMenuItem item in ApplicationBar.MenuItems)
                {
                    if (item.Text.ToLower() == itemName)
                    {
                        item.Text = updatedText;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The name is only lowercased, with underscores kept. Buttons are searched before menu
        /// items and the first match is changed; hidden items are not searched.
        /// </summary>
        private void EnableApplicationBarItemByName(object sender, DualParameterEventArgs<string, bool> e)
        {
            string itemName = e.Parameter1.ToLower();
            bool isEnabled = e.Parameter2;

            if (ApplicationBar != null)
            {
                // Icon button first
                foreach (IApplicationBarIconButton item in ApplicationBar.Buttons)
                {
                    if (item.Text.ToLower() == itemName)
                    {
                        item.IsEnabled = isEnabled;

                        return;
                    }
                }

                // Then menu item
                foreach (IApplicationBarMenuItem item in ApplicationBar.MenuItems)
                {
                    if (item.Text.ToLower() == itemName)
                    {
                        item.IsEnabled = isEnabled;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The name is normalized in place on the event args, which are then passed to the
        /// single-parameter show or hide handler. Both handlers therefore see the lowercased,
        /// space-separated key, and Parameter2 picks show when true and hide when false.
        /// </summary>
        private void ShowHideApplicationBarItemByName(object sender, DualParameterEventArgs<string, bool> e)
        {
            e.Parameter1 = e.Parameter1.Replace('_', ' ').ToLower();

            if (e.Parameter2)
                ShowApplicationBarItemByName(sender, e);
            else
                HideApplicationBarItemByName(sender, e);
        }

        /// <summary>
        /// The hidden-items dictionary is searched first, then the snapshot in ApplicationBarItems.
        /// An item's enabled state can therefore be set while it is off the bar and takes effect
        /// when it is shown again.
        /// </summary>
        private void ApplicationBarItemIsEnabledByName(object sender, DualParameterEventArgs<string, bool> e)
        {
            var itemText = e.Parameter1.ToLower().Replace("_", " ");
            var itemState = e.Parameter2;

            // Check if we have previously removed the application bar item first
            IApplicationBarMenuItem applicationBarToRemove;

            if (removedApplicationBarItems.TryGetValue(itemText, out applicationBarToRemove))
                applicationBarToRemove.IsEnabled = itemState;

            if (applicationBarToRemove == null)
                applicationBarToRemove = ApplicationBarItems.FirstOrDefault(item => item.Text != null && item.Text.ToLower() == itemText);

            if (applicationBarToRemove != null)
                applicationBarToRemove.IsEnabled = itemState;
        }

        /// <summary>
        /// The name is used as given, with no lowercasing here, so it must match the lowercased key
        /// used by HideApplicationBarItemByName. A hidden item is taken out of the dictionary;
        /// otherwise the snapshot in ApplicationBarItems is searched by lowercased text.
        /// </summary>
        private void ShowApplicationBarItemByName(object sender, ParameterEventArgs<string> e)
        {
            string itemName = e.Parameter1;

            // Check if we have previously removed the application bar item first
            IApplicationBarMenuItem applicationBarToRemove;

            if (removedApplicationBarItems.TryGetValue(itemName, out applicationBarToRemove))
                removedApplicationBarItems.Remove(itemName);

            if (applicationBarToRemove == null)
                applicationBarToRemove = ApplicationBarItems.FirstOrDefault(item => item.Text != null && item.Text.ToLower() == itemName);

            if (applicationBarToRemove != null)
            {
                if (applicationBarToRemove is IApplicationBarIconButton)
                {
                    // Get the buttons that are currently on the Application bar
                    var buttons = new List<IApplicationBarIconButton>().Fill(ApplicationBar.Buttons.OfType<IApplicationBarIconButton>());

                    // Add item to the application bar
                    if (!buttons.Contains(applicationBarToRemove as IApplicationBarIconButton)) buttons.Add(applicationBarToRemove as IApplicationBarIconButton);

                    // Reset the underlying buttons collection and add all the preserved buttons
                    ApplicationBar.Buttons.Clear();
                    buttons.DoForEach(button => ApplicationBar.Buttons.Add(button));
                }
                else
                {
                    // Menu items are appended directly; one already on the bar is not added twice.
                    if (!ApplicationBar.MenuItems.Contains(applicationBarToRemove))
                        ApplicationBar.MenuItems.Add(applicationBarToRemove);
                }
            }
        }

        /// <summary>
        /// The item is stored under its lowercased text before removal so it can be shown or
        /// enabled again later. Buttons are searched before menu items, and each loop returns right
        /// after Remove, so the collection it is enumerating is not walked after being changed.
        /// </summary>
        private void HideApplicationBarItemByName(object sender, ParameterEventArgs<string> e)
        {
            string itemName = e.Parameter1.ToLower();

            if (ApplicationBar != null)
            {
                // Icon button first
                foreach (IApplicationBarIconButton item in ApplicationBar.Buttons)
                {
                    if (item.Text.ToLower() == itemName)
                    {
                        removedApplicationBarItems[itemName] = item;
                        ApplicationBar.Buttons.Remove(item);
                        return;
                    }
                }

                // Then menu item
                foreach (IApplicationBarMenuItem item in ApplicationBar.MenuItems)
                {
                    if (item.Text.ToLower() == itemName)
                    {
                        removedApplicationBarItems[itemName] = item;
                        ApplicationBar.MenuItems.Remove(item);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The storyboard is found by name; a missing name or a non-storyboard element does
        /// nothing, and exceptions are swallowed. The completion handler is declared first so the
        /// lambda can remove itself, so completedAction runs once for this Begin.
        /// </summary>
        private void RunStoryboard(object sender, DualParameterEventArgs<string, Action> e)
        {
            var storyboardName = e.Parameter1;
            var completedAction = e.Parameter2;

            if (!String.IsNullOrEmpty(e.Parameter1))
            {
                try
                {
                    Storyboard sb = this.FindName(storyboardName) as Storyboard;
                    if (sb == null) return;

                    if (completedAction != null)
                    {
                        EventHandler handler = null;

                        handler = (s, es) =>
                        {
                            completedAction();
                            sb.Completed -= handler;
                        };

                        sb.Completed += handler;
                    }

                    sb.Begin();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Stops a named storyboard; an empty name, a missing storyboard or an exception does
        /// nothing.
        /// </summary>
        private void StopStoryboard(object sender, ParameterEventArgs<string> e)
        {
            var storyboardName = e.Parameter1;

            try
            {
                if (!String.IsNullOrEmpty(storyboardName))
                {
                    Storyboard sb = this.FindName(storyboardName) as Storyboard;
                    if (sb != null)
                        sb.Stop();
                }
            }

            catch
            { }

        }

        /// <summary>
        /// Only items hidden earlier through HidePanoOrPivotItemByName can be shown. A null index
        /// appends the item and any other value inserts it at that position. The item then becomes
        /// the panorama's DefaultItem, or the selected item when the control is not a Panorama and
        /// is cast to Pivot.
        /// </summary>
        private void ShowPanoramaOrPivotItem(object sender, DualParameterEventArgs<string, int?> e)
        {
            string itemName = e.Parameter1;
            int? index = e.Parameter2;

            // lets do this operation on the ui thread
            this.DoThreadSafeAction(() =>
            {
                object elementToReAdd;

                if (removedItems.TryGetValue(itemName, out elementToReAdd))
                {
                    removedItems.Remove(itemName);

                    if (index == null)
                        panoOrPivot.Items.Add(elementToReAdd);
                    else
                        panoOrPivot.Items.Insert(index.Value, elementToReAdd);

                    if (panoOrPivot is Panorama)
                        (panoOrPivot as Panorama).DefaultItem = elementToReAdd;
                    else
                        ((Pivot)panoOrPivot).SelectedItem = elementToReAdd;
                }
            });
        }

        private void HidePanoramaOrPivotItem(object sender, ParameterEventArgs<string> e)
        {
            this.DoThreadSafeAction(() =>
            {
                var itemName = e.Parameter1;
                HidePanoOrPivotItemByName(itemName);
            });
        }

        /// <summary>
        /// Removes an item found by name from the panorama or pivot and keeps it for
        /// ShowPanoramaOrPivotItem; an unknown name does nothing. Unlike the event path, this
        /// method does not move to the dispatcher itself.
        /// </summary>
        protected void HidePanoOrPivotItemByName(string itemName)
        {
            var itemToRemove = FindName(itemName);

            if (itemToRemove != null)
            {
                removedItems[itemName] = itemToRemove;
                panoOrPivot.Items.Remove(itemToRemove);
            }
        }
        #endregion Private Methods

        /// <summary>
        /// The view model gets the page State before the base handler runs, so it can save values
        /// or cancel through the event args.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            IPageViewModel vm = ViewModel<IPageViewModel>();

            if (vm != null)
            {
                vm.OnNavigatingFrom(e, State);
            }
            base.OnNavigatingFrom(e);
        }

        /// <summary>
        /// The view model is given the page State dictionary while leaving, before the base handler
        /// runs.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            IPageViewModel vm = ViewModel<IPageViewModel>();

            if (vm != null)
            {
                vm.OnNavigatedFrom(e, State);
            }

            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// The view model sees the back key first and can set Cancel on the args before the base
        /// handler runs.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            IPageViewModel vm = ViewModel<IPageViewModel>();

            if (vm != null)
            {
                vm.OnBackKeyPress(e);
            }
            base.OnBackKeyPress(e);
        }
    }
}
