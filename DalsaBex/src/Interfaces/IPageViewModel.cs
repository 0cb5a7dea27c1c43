/*
 * Contract between a page and its view model. The view model never touches page controls. Instead
 * it raises events carrying item, state or storyboard names with flags or a completion action,
 * which the page acts on. The page forwards its back-key and navigation lifecycle calls with its
 * page-state dictionary, which ApplicationBarStateViewModelBase uses in OnNavigatedTo to save and
 * restore its application bar state. Back and home navigation can be cancelled or delayed through
 * CancelEventArgs and the delayComplete callback.
 */
namespace DalsaBex.Interfaces
{
    using System;
    using System.Windows;
    using System.Windows.Navigation;
    using System.ComponentModel;
    using System.Collections.Generic;
    using Microsoft.Phone.Shell;

    public interface IPageViewModel : INotifyPropertyChanged
    {
        Visibility ApplicationBarVisibility { get; set; }
        ApplicationBarMode ApplicationBarMode { get; set; }

        /// <summary>
        /// Application bar items are addressed by string name, with a bool flag and, for updates,
        /// two more strings.
        /// </summary>
        event EventHandler<DualParameterEventArgs<string, bool>> ShowHideApplicationBarItemByName;
        event EventHandler<DualParameterEventArgs<string, bool>> ApplicationBarItemIsEnabledByName;
        event EventHandler<TripleParameterEventArgs<string, string, string>> UpdateApplicationBarItemByName;

        event EventHandler<DualParameterEventArgs<string, bool>> StateChanged;
        /// <summary>
        /// The struct constraint admits enum values such as DefaultPageStates.Base. Transitions are
        /// used unless the caller passes false.
        /// </summary>
        void ChangePageState<T>(T stateName, bool useTransitions = true) where T : struct;

        /// <summary>
        /// The Action passed with the storyboard name gives the page something to invoke back into
        /// the view model.
        /// </summary>
        event EventHandler<DualParameterEventArgs<string, Action>> RunStoryboard;
        event EventHandler<ParameterEventArgs<string>> StopStoryboard;

        void OnBackKeyPress(CancelEventArgs cancelEventArgs);
        void OnNavigatedFrom(NavigationEventArgs navigationEventArgs, IDictionary<string, object> pageState);
        void OnNavigatedTo(NavigationEventArgs navigationEventArgs, NavigationContext context, IDictionary<string, object> pageState, bool firstLoad);
        void OnNavigatingFrom(NavigatingCancelEventArgs navigatingCancelEventArgs, IDictionary<string, object> pageState);

        /// <summary>
        /// When navigating back to a seperately defined "home" page in a page hierarchy
        /// the binding in the page can use INE IsNavigatingHome (x:Load and OneWay with an IValueConverter
        /// comparing against int enum values of the state in the page) to suppress any animations that would 
        /// be added through visual states on the way back. Saves having to add specific "SuppressAnimation" Storyboards.
        /// </summary>
        bool IsNavigatingHome { get; set; }

        /// <summary>
        /// Both return a bool instead of void, giving callers a success flag.
        /// </summary>
        bool GoBack();
        bool GoHome();

        void GoingBack(CancelEventArgs e);
        void GoingHome(CancelEventArgs e);

        /// <summary>
        /// allows the viewmodel to kill any network connections or similar, advance state of application then
        /// delay the backward animation of the view while things are sorted, problems can be checked and so on.
        /// by calling the delayComplete action after all to clean up is done, the animation starts on the page
        /// </summary>
        /// <param name="delayComplete">call to continue</param>
        void DelayedGoBack(Action delayComplete);
    }
}
