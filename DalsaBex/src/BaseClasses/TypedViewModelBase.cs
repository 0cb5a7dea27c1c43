using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using DalsaBex.Interfaces;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace DalsaBex.BaseClasses
{
	public class TypedViewModelBase<TRepository> : ViewModelBase, IPageViewModel, IDataLoadingViewModel, IRepositoryViewModel<TRepository>
		where TRepository : IBaseRepository
	{
		#region Class Definitions
		protected class EventWiring
		{
			public Action Wire { get; set; }
			public Action Unwire { get; set; }
		}
		#endregion

		#region Events
		public event EventHandler ViewModelLoaded;
		public event EventHandler<DualParameterEventArgs<string, Action>> RunStoryboard;
		public event EventHandler<ParameterEventArgs<string>> StopStoryboard;
		public event EventHandler<DualParameterEventArgs<string, bool>> StateChanged;

	    public string LoadingText
		{
            get { return loadingText; }
            set
            {
                if (LoadingText == value)
                    return;
                loadingText = value;
                RaisePropertyChanged(() => LoadingText);
            }
		}

		public Visibility ApplicationBarVisibility
		{
			get { return applicationBarVisibility; }
			set
			{
				if (ApplicationBarVisibility == value)
					return;
				applicationBarVisibility = value;
				RaisePropertyChanged(() => ApplicationBarVisibility);
			}
		}

		public ApplicationBarMode ApplicationBarMode
		{
			get { return applicationBarMode ?? ApplicationBarMode.Default; }
			set
			{
				if (applicationBarMode != null && applicationBarMode == value)
					return;
				applicationBarMode = value;
				RaisePropertyChanged(() => ApplicationBarMode);
			}
		}

        private string loadingText;
        private ApplicationBarMode? applicationBarMode;

	    public event EventHandler<DualParameterEventArgs<string, bool>> ShowHideApplicationBarItemByName;
		public event EventHandler<DualParameterEventArgs<string, bool>> ApplicationBarItemIsEnabledByName;
		public event EventHandler<TripleParameterEventArgs<string, string, string>> UpdateApplicationBarItemByName;

		/// <summary>
		/// Shows/hides an application bar item based on the enum value
		/// passed in. This simply sends a message to the view model notifying that it should change the bar item from visible to invisible.
		/// </summary>
		/// <typeparam name="T">The enum backing the selection</typeparam>
		/// <param name="item">The specific item for the enum being processed</param>
		/// <param name="isVisible">Set this if you want to show the bar item, unset to hide the bar item  </param>
		protected void ShowHideApplicationBarItem<T>(T item, bool isVisible) where T : struct
		{
			ShowHideApplicationBarItem(item.ToString(), isVisible);
		}

		protected void ShowApplicationBarItem<T>(T item) where T : struct
		{
			ShowHideApplicationBarItem(item, true);
		}

		protected void HideApplicationBarItem<T>(T item) where T : struct
		{
			ShowHideApplicationBarItem(item, false);
		}

		internal void ShowHideApplicationBarItem(string name, bool isVisible)
		{
			ShowHideApplicationBarItemByName.SafeRaise(this, new DualParameterEventArgs<string, bool>(name, isVisible));
		}

		protected void UpdateApplicationBarItem<T>(T item, string newName, string newIconUri = null) where T : struct
		{
			UpdateApplicationBarItemByName.SafeRaise(this, item.ToString(), newName, newIconUri);
		}

		/// <summary>
		/// Shows/hides an application bar item based on the enum value
		/// passed in. This simply sends a message to the view model notifying that it should change the bar item from enabled to disabled.
		/// </summary>
		/// <typeparam name="T">The enum backing the selection</typeparam>
		/// <param name="item">The specific item for the enum being processed</param>
		/// <param name="isEnabled">Set this if you want to enable the bar item (when the bar is visible)</param>
		protected void ApplicationBarItemIsEnabled<T>(T item, bool isEnabled)
			where T : struct
		{
			ApplicationBarItemIsEnabledByName.SafeRaise(this, item.ToString(), isEnabled);
		}

		protected void EnableApplicationBarItem<T>(T item) where T : struct
		{
			ApplicationBarItemIsEnabled(item, true);
		}

		protected void DisableApplicationBarItem<T>(T item) where T : struct
		{
			ApplicationBarItemIsEnabled(item, false);
		}
		#endregion

		#region Properties
	    protected List<EventWiring> Wirings { get; private set; }
		private Visibility applicationBarVisibility = Visibility.Collapsed;

		private Dictionary<string, string> CurrentStates = new Dictionary<string, string>();
		private const string PageVisualStateKey = "__VisualState__";
		private const string ApplicationBarKey = "__ApplicationBar__";

		public bool IsNavigatingHome
		{
			get { return NavigationSingleton.ApplicationIsNavigatingHome; }
			set { NavigationSingleton.ApplicationIsNavigatingHome = value; }
		}

		public TRepository Repository { get; private set; }
		#endregion

		#region Constructors
		public TypedViewModelBase(TRepository repository, IDispatcher dispatcher, INavigation navigation)
		{
		    Wirings = new List<EventWiring>();

			Repository = repository;
			Dispatcher = dispatcher;
			Navigation = navigation;
		}

		#endregion

		protected void AddEventWiring(Action wire, Action unwire)
		{
			Wirings.Add(new EventWiring { Wire = wire, Unwire = unwire });
		}

		#region Lifecycle Management
		public virtual void LoadViewModelData(bool isFirstLoad)
		{
			Dispatcher.BeginInvoke(() => IsViewModelLoading = true);
		}

		public virtual void ViewModelLoadComplete(bool isFirstLoad)
		{
			IsViewModelLoading = false;
			ViewModelLoaded.SafeRaise(this, EventArgs.Empty);
		}
		#endregion

		#region IViewModel Implementation

		private bool isViewModelLoading;

		public bool IsViewModelLoading
		{
			get { return isViewModelLoading; }
			private set
			{
				if (isViewModelLoading == value)
					return;
				isViewModelLoading = value;

				RaisePropertyChanged("IsViewModelLoading");
				RaisePropertyChanged("IsLoading");
			    RaisePropertyChanged("LoadingIndicatorIsVisible");
			}
		}

		public bool HasBeenPreviouslyLoaded { get; set; }

		public VisualBoolean IsLoading { get { return IsViewModelLoading || IsDataLoading; } }
		public Visibility LoadingIndicatorIsVisible { get { return IsLoading.IsTrueVisibility; } }
		#endregion

		#region IDataLoadingViewModel Implementation
		private bool isDataLoading;

		public bool IsDataLoading
		{
			get { return isDataLoading; }
			set
			{
				if (isDataLoading == value)
					return;
				isDataLoading = value;
				RaisePropertyChanged("IsDataLoading");
				RaisePropertyChanged("IsLoading");
                RaisePropertyChanged("LoadingIndicatorIsVisible");
			}
		}
		#endregion

		#region ISwitchTheme Implementation
		public bool IsLightTheme { get { return !IsDarkTheme; } }
		public bool IsDarkTheme { get { return Utilities.IsDarkTheme; } }
		/// <summary>
		/// Default trial mode handling. This returns TRUE if your about to show trial-mode.
		/// </summary>
		public virtual bool IsInTrialMode { get { return Utilities.IsInTrialMode(); } }
		public Visibility IsInTrialModeVisibility { get { return IsInTrialMode.ToVisibility(); } }

		#endregion

		#region Storyboards
		public T CurrentState<T>() where T : struct
		{
			var currentStateValue = CurrentStates.SafeDictionaryValue(typeof(T).FullName);
			return Utilities.EnumParse<T>(currentStateValue, true);
		}

		/// <summary>
		/// Changes the visual state of the view to the specfied state name.
		/// </summary>
		/// <typeparam name="T">The enum type which this is backed by.</typeparam>
		/// <param name="stateName">The state name.</param>
		/// <param name="useTransitions">if set to <c>true</c> use transitions, when going to new view state.</param>
		public void ChangePageState<T>(T stateName, bool useTransitions = true) where T : struct
		{
			var currentStateValue = CurrentStates.SafeDictionaryValue(typeof(T).FullName);

			var stateNameString = stateName.ToString();
			if (string.IsNullOrWhiteSpace(currentStateValue) || currentStateValue != stateNameString)
			{
				StateChanged.SafeRaise(this, stateNameString, useTransitions);
				CurrentStates[typeof(T).FullName] = stateNameString;
			}
		}

		protected void BeginStoryboard(string storyboard, Action storyboardCompleted = null)
		{
			RunStoryboard.SafeRaise(this, storyboard, storyboardCompleted);
		}

		protected void EndStoryboard(string storyboard)
		{
			StopStoryboard.SafeRaise(this, storyboard);
		}
		#endregion

		#region Navigation
		public virtual void OnBackKeyPress(CancelEventArgs e)
		{
		}

		public virtual void OnNavigatedFrom(NavigationEventArgs navigationEventArgs, IDictionary<string, object> State)
		{
		    Wirings.ForEach(w => w.Unwire());
		}

		/// <summary>
		/// Navigateds to.
		/// </summary>
		/// <param name="navigationEventArgs">The <see cref="System.Windows.Navigation.NavigationEventArgs"/> instance containing the event data.</param>
		/// <param name="context">The context.</param>
		/// <param name="state">The state.</param>
		/// <param name="firstLoad">if set to <c>true</c> [first load].</param>
		public virtual void OnNavigatedTo(NavigationEventArgs navigationEventArgs, NavigationContext context, IDictionary<string, object> state, bool firstLoad)
		{
		    Wirings.ForEach(w => w.Wire());

			if (firstLoad)
			{
                if (state.ContainsKey(ApplicationBarKey))
                    ApplicationBarVisibility = state.SafeDictionaryValue<string, object, Visibility>(ApplicationBarKey);

                CurrentStates = state.SafeDictionaryValue<string, object, Dictionary<string, string>>(PageVisualStateKey);
                if (CurrentStates == null)
                    CurrentStates = new Dictionary<string, string>();
			}
		}

		public virtual void OnNavigatingFrom(NavigatingCancelEventArgs navigatingCancelEventArgs, IDictionary<string, object> state)
		{
			state[ApplicationBarKey] = ApplicationBarVisibility;
            state[PageVisualStateKey] = CurrentStates;
		}

		/// <summary>
		/// Goes the back.
		/// </summary>
		/// <returns></returns>
		public virtual void GoingBack(CancelEventArgs e)
		{
		}

		public virtual void DelayedGoBack(Action delayComplete)
		{
			delayComplete();
		}

		/// <summary>
		/// Goes the back through the back key
		/// </summary>
		/// <returns></returns>
		public bool GoBack()
		{
			var ea = new CancelEventArgs();
			GoingBack(ea);
			if (ea.Cancel)
				return false;

			DelayedGoBack(() => Navigation.GoBack());

			return true;
		}

		/// <summary>
		/// go home part 1 (going home)
		/// </summary>
		/// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
		public virtual void GoingHome(CancelEventArgs e)
		{
		}

		public bool GoHome()
		{
			var ea = new CancelEventArgs();
			GoingHome(ea);
			if (ea.Cancel)
			{
				// The home page is reached, or going home was refused: the app is no longer navigating home.
				IsNavigatingHome = false;
				return false;
			}

			IsNavigatingHome = true;
			var goingHome = GoBack();

			if (!goingHome)
				IsNavigatingHome = false;

			return goingHome;
		}
		#endregion

		private static class NavigationSingleton
		{
			public static bool ApplicationIsNavigatingHome { get; set; }
		}
	}
}
