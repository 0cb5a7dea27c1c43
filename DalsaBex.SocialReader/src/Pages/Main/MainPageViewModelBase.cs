/*
 * Backs the main page. It exposes the repository's activities, filtered lists, ad settings and
 * configured display mode to bindings, tracks whether the repository is updating, and navigates to
 * the reader, settings and about pages. The constructor subscribes to the repository's update and
 * feed-loaded events. Update changes are copied onto IsUpdating through BeginInvoke, and each
 * loaded activity is passed to the overridable AddingSocialActivity hook. The application bar
 * events let the view hide or change bar items, for example removing the purchase item outside
 * trial.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DalsaBex;
using DalsaBex.BaseClasses;
using DalsaBex.Interfaces;
using System.Collections.ObjectModel;
using System.Windows;
using DalsaBex.SocialReader.Lists;

namespace DalsaBex.SocialReader.Pages.Main
{
	public class MainPageViewModelBase : TypedViewModelBase<IRepository>, IApplicationBarViewModel, INotifyPropertyChanged
	{
		public MainPageViewModelBase(IRepository repository, IDispatcher dispatcher, INavigation navigation) :
			base(repository, dispatcher, navigation)
		{
			Configuration = Application.Current.Resources["Configuration"] as ReaderConfiguration;

			Repository.IsUpdatingChanged += Repository_IsUpdatingChanged;
			// Sets the current state here, because the event reports only later changes.
			IsUpdating = Repository.IsUpdating;
			Repository.SocialFeedLoaded += SocialFeedLoaded;
		}

		public Guid AdGacAppId
		{
			get { return Repository.AdGacAppId; }
		}

		public Visibility AdsVisibility
		{
			get { return Repository.AdsVisibility; }
		}

		public ObservableCollection<ISocialActivityWrapper> AllActivities
		{
			get { return Repository.Activities; }
		}

		public List<FilteredActivityList> FilteredLists
		{
			get { return Repository.FilteredLists; }
		}

        protected ReaderConfiguration Configuration { get; private set; }

		public Visibility ListModeVisibility
		{
			// The list and panorama views each show only when the configured mode matches them.
			get { return Utilities.ToVisibility(Configuration.Mode == DisplayModeOptions.List); }
		}

		public Visibility PanoramaModeVisibility
		{
			get { return Utilities.ToVisibility(Configuration.Mode == DisplayModeOptions.Panorama); }
		}

        public override void ViewModelLoadComplete(bool isFirstLoad)
        {
            base.ViewModelLoadComplete(isFirstLoad);

			if (!IsInTrialMode)
			{
				// Outside trial mode the view is asked to hide the bar item named "purchase".
				Utilities.SafeRaise<ParameterEventArgs<string>>(HideApplicationBarItemByName, this, "purchase");
			}
		}

		private void SocialFeedLoaded(object sender, ParameterEventArgs<SocialActivity> e)
		{
			AddingSocialActivity(e.Parameter1);
		}

		protected virtual void AddingSocialActivity(SocialActivity newActivity)
		{

		}

		private void Repository_IsUpdatingChanged(object sender, EventArgs e)
		{
			// IsUpdating is read again from the repository inside the queued call instead of being
			// taken from the event, so it reflects the state at the time the call runs.
			this.BeginInvoke(() =>
			{
				IsUpdating = Repository.IsUpdating;
			});
		}

		private bool isUpdating;
		public bool IsUpdating
		{
			get { return isUpdating; }
			set
			{
				if (IsUpdating == value)
					return;

				isUpdating = value;
				RaisePropertyChanged(() => IsUpdating);
				// IsUpdatingVisibility is derived from IsUpdating, so both are raised together.
				RaisePropertyChanged(() => IsUpdatingVisibility);
			}
		}

		public Visibility IsUpdatingVisibility
		{
			get
			{
				return Utilities.ToVisibility(IsUpdating);
			}
		}

		public virtual void DisplaySocialActivity(ISocialActivityWrapper item, IEnumerable<ISocialActivityWrapper> list)
		{
			// The list index is found by comparing the Activities collection by reference. It
			// stays -1 when the given list is not one of the filtered lists.
			var selectedFeedIndex = -1;
			for (var i = 0; i < Repository.FilteredLists.Count; i++)
			{
				if (Repository.FilteredLists[i].Activities == list)
				{
					selectedFeedIndex = i;
					break;
				}
			}

			// Only the id is URL-encoded: an id of a&b in list 2 produces ...&id=a%26b&list=2.
			var url =
				string.Format("source={0}&id={1}&list={2}",
				item.SocialActivity.FeedSource.Source, System.Net.HttpUtility.UrlEncode(item.SocialActivity.Id), selectedFeedIndex);

			
			this.Navigate(new Uri("/Pages/Reader/ReaderPage.xaml?" + url, UriKind.RelativeOrAbsolute));
		}

		public void DisplaySettings()
		{
			this.Navigate(new Uri("/Pages/Settings/SettingsPage.xaml", UriKind.RelativeOrAbsolute));
		}

		public void DisplayAbout()
		{
			this.Navigate(new Uri("/Pages/About/AboutPage.xaml", UriKind.RelativeOrAbsolute));
		}

		#region IApplicationBarViewModel
		public event EventHandler<ParameterEventArgs<string>> HideApplicationBarItemByName;
		public event EventHandler<ParameterEventArgs<string>> ShowApplicationBarItemByName;
		public event EventHandler<DualParameterEventArgs<string, bool>> EnableApplicationBarItemByName;
		public event EventHandler<TripleParameterEventArgs<string, string, string>> UpdateApplicationBarItemByName;
		#endregion

    }
}
