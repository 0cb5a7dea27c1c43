/*
 * Drives the settings page rows for the Twitter and Facebook accounts. On load it copies the
 * signed-in users from SecuritySettings into display strings, and uses a placeholder text when no
 * one is signed in. That placeholder is the marker every other member checks. Tapping a row either
 * opens the sign-in page when no account is shown or asks for confirmation and then clears the
 * stored user info. Each user-id setter also raises the matching clear-button visibility, so the
 * two stay in step.
 */
using DalsaBex;
using DalsaBex.BaseClasses;
using DalsaBex.Security;
using DalsaBex.Security.SocialNetworks;
using System.Windows;
using DalsaBex.Interfaces;

namespace DalsaBex.SocialReader.Pages.Settings
{
	public class SettingsPageViewModelBase : TypedViewModelBase<IRepository>
	{
		/// <summary>
		/// Also serves as the signed-out marker: the checks below treat this exact text, or an
		/// empty value, as having no account.
		/// </summary>
		private const string NoUserSpecified = "(tap to sign in)";

		protected ReaderConfiguration Configuration { get; private set; }

		public SettingsPageViewModelBase(IRepository repository, IDispatcher dispatcher, INavigation navigation) :
			base(repository, dispatcher, navigation)
		{
			Configuration = Application.Current.Resources["Configuration"] as ReaderConfiguration;
		}



		public Visibility TwitterClearVisibility
		{
			get
			{
				// Visible only when a real user is shown, meaning the value is neither empty nor
				// the placeholder.
				return Utilities.ToVisibility(!string.IsNullOrEmpty(TwitterUserId) &&
					TwitterUserId != NoUserSpecified);
			}
		}

		public Visibility FacebookClearVisibility
		{
			get
			{
				return Utilities.ToVisibility(!string.IsNullOrEmpty(FacebookUserId) &&
					FacebookUserId != NoUserSpecified);
			}
		}

		private string _FacebookUserId = NoUserSpecified;
		public string FacebookUserId
		{
			get { return _FacebookUserId; }
			set
			{
				if (FacebookUserId == value)
					return;

				_FacebookUserId = value;
				RaisePropertyChanged(() => FacebookUserId);
				RaisePropertyChanged(() => FacebookClearVisibility);
			}
		}

		private string _TwitterUserId = NoUserSpecified;
		public string TwitterUserId
		{
			get { return _TwitterUserId; }
			set
			{
				if (TwitterUserId == value)
					return;

				_TwitterUserId = value;
				RaisePropertyChanged(() => TwitterUserId);
				RaisePropertyChanged(() => TwitterClearVisibility);
			}
		}

        public override void ViewModelLoadComplete(bool isFirstLoad)
        {
            base.ViewModelLoadComplete(isFirstLoad);

			var twitter = SecuritySettings.Instance.TwitterUserInfo;
			if (twitter != null)
			{
				// Twitter users are shown by screen name with an @ prefix, and Facebook users by
				// their display name.
				TwitterUserId = "@" + twitter.ScreenName;
			}
			else
			{
				TwitterUserId = NoUserSpecified;
			}

			var facebook = SecuritySettings.Instance.FacebookUserInfo;
			if (facebook != null)
			{
				FacebookUserId = facebook.Name;
			}
			else
			{
				FacebookUserId = NoUserSpecified;
			}
        }

		public void TwitterSignIn()
		{
			// The same tap toggles the state: with an account shown, it goes to the sign-out
			// confirmation instead of signing in again.
			if (!string.IsNullOrEmpty(TwitterUserId) && TwitterUserId != NoUserSpecified)
			{
				ClearTwitter();
				return;
			}

			this.Navigate(
				"/Pages/TwitterPage",
				"DalsaBex.Security",
				null);
		}

		public void FacebookSignIn()
		{
			if (!string.IsNullOrEmpty(FacebookUserId) && FacebookUserId != NoUserSpecified)
			{
				ClearFacebook();
				return;
			}

			this.Navigate(
				"/Pages/FacebookPage",
				"DalsaBex.Security",
				null);
		}

		public void ClearTwitter()
		{
			if (string.IsNullOrEmpty(TwitterUserId) || TwitterUserId == NoUserSpecified)
				return;

			// The dialog is queued through BeginInvoke, so it opens after this call returns. The
			// stored info and the displayed id are cleared only on OK, and Cancel leaves both
			// unchanged.
			this.BeginInvoke(() =>
			{
				var result = MessageBox.Show("Are you sure you want to sign out of Twitter?", "Sign out", MessageBoxButton.OKCancel);
				if (result == MessageBoxResult.OK)
				{
					SecuritySettings.Instance.TwitterUserInfo = null;
					TwitterUserId = NoUserSpecified;
				}
			});
		}

		public void ClearFacebook()
		{
			if (string.IsNullOrEmpty(FacebookUserId) || FacebookUserId == NoUserSpecified)
				return;

			this.BeginInvoke(() =>
			{
				var result = MessageBox.Show("Are you sure you want to sign out of Facebook?", "Sign out", MessageBoxButton.OKCancel);
				if (result == MessageBoxResult.OK)
				{
					SecuritySettings.Instance.FacebookUserInfo = null;
					FacebookUserId = NoUserSpecified;
				}
			});
		}
    }
}
