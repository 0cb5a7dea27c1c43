/*
 * Switches a page's application bar between predefined states, each keyed by a value of the
 * TApplicationBarState enum. Every state definition gives the bar visibility, the mode and a
 * predicate per button. A refresh first hides every TApplicationButtons item, then applies the
 * predicates. The current state is written into the page-state dictionary received in
 * OnNavigatedTo, and on a page's first load that saved value, or DefaultState, is restored.
 */
namespace DalsaBex.BaseClasses
{
    using System.Collections.Generic;
    using System.Windows.Navigation;
    using DalsaBex.Interfaces;

    /// <summary>
    /// TApplicationBarState and TApplicationButtons are expected to be enums. Button item names are
    /// the ToString of TApplicationButtons values.
    /// </summary>
    public class ApplicationBarStateViewModelBase<TRepository, TApplicationBarState, TApplicationButtons> : TypedViewModelBase<TRepository>
        where TRepository : IBaseRepository
        where TApplicationBarState : struct
        where TApplicationButtons : struct
    {
        /// <summary>
        /// Prefixed with the enum's full type name, so view models using different state enums keep
        /// separate slots. For example, a Namespace.MyStates enum gives
        /// "Namespace.MyStates_|_PageState".
        /// </summary>
        private const string PageStateKey = "_|_PageState";
        /// <summary>
        /// Set in OnNavigatedTo. ChangeApplicationBarState writes into it, so it must not run
        /// before the first OnNavigatedTo.
        /// </summary>
        protected IDictionary<string, object> State;
        protected ApplicationBarStateDefinition<TApplicationBarState, TApplicationButtons> CurrentApplicationBarState;

        public TApplicationBarState DefaultState { get; protected set; }
        public IDictionary<TApplicationBarState, ApplicationBarStateDefinition<TApplicationBarState, TApplicationButtons>> StateDefinitions { get; protected set; }

        private string TypedPageStateKey<T>() { return typeof(T).ToString() + PageStateKey; }


        /// <summary>
        /// Reads the definition for newState. A null definition, or the same definition instance as
        /// the current one (compared by reference), changes nothing. Otherwise the definition
        /// becomes current, the enum value is saved under the typed key and the bar is refreshed.
        /// </summary>
        protected virtual void ChangeApplicationBarState(TApplicationBarState newState)
        {
            var newApplicationBarState = Utilities.SafeDictionaryValue<TApplicationBarState,
                ApplicationBarStateDefinition<TApplicationBarState, TApplicationButtons>,
                ApplicationBarStateDefinition<TApplicationBarState, TApplicationButtons>>(this.StateDefinitions, newState);

            if (newApplicationBarState != null && newApplicationBarState != CurrentApplicationBarState)
            {
                // there was a pagestate for this page and it was different to the one already set, so update it.
                CurrentApplicationBarState = newApplicationBarState;
                State[this.TypedPageStateKey<TApplicationBarState>()] = newState;
                RefreshApplicationBarState();
            }
        }

        /// <summary>
        /// instead of using the event handler, call this manually if the circumstances change incidentally to animations
        /// </summary>
        protected void RefreshApplicationBarState()
        {
            // Without a current definition, such as before any state has been applied, a refresh
            // leaves the bar untouched.
            var appBarState = CurrentApplicationBarState;
            if (appBarState == null) return;
            // set any visibility settings
            ApplicationBarVisibility = appBarState.ApplicationBarVisibility;
            ApplicationBarMode = appBarState.Mode;

            // default is to hide everything in the state not defined otherwise
            var setFalse = new List<string>();
            var setTrue = new List<string>();

            // Hiding every known button first means any button the definition does not mention
            // ends up hidden.
            HideAllApplicationBarItems();

            // apply the transitions defined
            if (appBarState.ApplicationBarItems != null)
            {
                // Each entry maps a button to a predicate evaluated now, so calling the refresh
                // again re-checks conditions that changed since the state was set.
                foreach (var transition in appBarState.ApplicationBarItems)
                {
                    if (transition.Value())
                    {
                        setTrue.Add(transition.Key.ToString());
                    }
                    else
                    {
                        setFalse.Add(transition.Key.ToString());
                    }
                }
            }
            // All hides are applied before any shows. For example, with Save→true and
            // Delete→false, every item is hidden, Delete is hidden again and then Save is shown.
            foreach (var stateToSetFalse in setFalse)
            {
                ShowHideApplicationBarItem(stateToSetFalse, false);
            }
            foreach (var stateToSetTrue in setTrue)
            {
                ShowHideApplicationBarItem(stateToSetTrue, true);
            }
        }

        private void HideAllApplicationBarItems()
        {
            // The item names are the names of the enum values, so the page's bar items must be
            // findable by those names.
            var stateNames = DalsaBex.Utilities.GetEnumValues(typeof(TApplicationButtons));
            foreach (var stateName in stateNames)
            {
                ShowHideApplicationBarItem(stateName.ToString(), false);
            }
        }

        public ApplicationBarStateViewModelBase(TRepository repository, IDispatcher dispatcher, INavigation navigation)
            : base(repository, dispatcher, navigation)
        {
        }

        /// <summary>
        /// State is stored before the early return, so later state switches on repeat visits still
        /// persist. Only the first load with definitions restores: the saved value for the key if
        /// one exists, otherwise DefaultState. Because CurrentApplicationBarState starts as null,
        /// that first change always applies when a definition exists.
        /// </summary>
        public override void OnNavigatedTo(NavigationEventArgs navigationEventArgs, NavigationContext context, IDictionary<string, object> State, bool firstLoad)
        {
            base.OnNavigatedTo(navigationEventArgs, context, State, firstLoad);
            this.State = State;
            if (!firstLoad || this.StateDefinitions == null)
            {
                return;
            }

            // restore the pagestate when navigating back to a page
            var pageState = Utilities.SafeDictionaryValue<string, object, TApplicationBarState?>(State, TypedPageStateKey<TApplicationBarState>()) ?? this.DefaultState;
            this.ChangeApplicationBarState(pageState);
        }
    }

}
