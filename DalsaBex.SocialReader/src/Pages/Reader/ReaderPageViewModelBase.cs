/*
 * Backs a reader page that shows one social activity (RSS, Atom, Twitter or Facebook) out of a
 * list and lets the user step through the list and share it. OnNavigatedTo reads the source, id
 * and list index from the query string. LoadViewModelData picks the list and finds the requested
 * activity's position in it. ViewModelLoadComplete then makes that activity current and asks for a
 * shortened URL. Toolbar state is driven by raising show, hide and enable events keyed by item
 * name. The compose flow runs Comment/Share/Tweet/Retweet/Reply/ReplyAll, then DisplayTextEntry,
 * then Post or Cancel, then HideTextEntry; PostAction tells Post which service to call.
 */
#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using DalsaBex.BaseClasses;
using DalsaBex.Interfaces;
using DalsaBex.SocialReader.Lists;
using System.Collections.ObjectModel;
using System.Text;
using DalsaBex.Security.SocialNetworks;
using DalsaBex.Security;
using Microsoft.Phone.Tasks;

#endregion

namespace DalsaBex.SocialReader.Pages.Reader
{
    public class ReaderPageViewModelBase : TypedViewModelBase<IRepository>, IApplicationBarViewModel
    {
        /// <summary>
        /// Chosen by the command methods and read by DisplayTextEntry and Post. Email is set by
        /// Email but Post has no branch for it, so an Email text entry posts nothing.
        /// </summary>
        enum PostType { Retweet, Tweet, Reply, ReplyAll, Comment, Share, Email }

        #region Fields

        #region Activity

        /// <summary>
        /// The activity on screen. Its setter marks it read and refreshes the toolbar.
        /// </summary>
        private ISocialActivityWrapper activity;
        private ObservableCollection<ISocialActivityWrapper> _ActivityList;
        /// <summary>
        /// Position of Activity inside ActivityList. Previous and Next move it, and
        /// SetupApplicationBar uses it to enable those two buttons.
        /// </summary>
        private int _ActivityIndex;

        #endregion

        #region Navigation

        /// <summary>
        /// Captured from the query string in OnNavigatedTo, consumed by LoadViewModelData, and
        /// applied as Activity in ViewModelLoadComplete, in that order.
        /// </summary>
        private Source navigationSource;
        private string navigationId;
        private int navigationListIndex;
        private ISocialActivityWrapper navigationActivity;

        #endregion

        #region TextEntry

        private string _ShareViaText = "Share via...";
        private Visibility _CharactersRemainingVisibility;
        /// <summary>
        /// Twitter post types count down from this 140 limit; see TextToPost and DisplayTextEntry.
        /// </summary>
        private int _CharactersRemaining = 140;
        /// <summary>
        /// Visible while the compose box is open; OnBackKeyPress checks it to close the box instead
        /// of leaving the page.
        /// </summary>
        private Visibility _ShareVisibility = Visibility.Collapsed;
        private string _TextToPost;

        #endregion

        #endregion

        #region Constructor

        public ReaderPageViewModelBase(IRepository repository, IDispatcher dispatcher, INavigation navigation)
            : base(repository, dispatcher, navigation)
        {
            // The as cast leaves Configuration null if the resource has another type, and
            // AdsVisibility would then fail on it.
            Configuration = Application.Current.Resources["Configuration"] as ReaderConfiguration;
            ApplicationBarVisibility = Visibility.Collapsed;
            // At design time the view gets the first RSS activity from the repository as sample
            // data.
            if (IsInDesignMode)
            {
                Activity = Repository.Activities.FirstOrDefault(act => act.SocialActivity.FeedSource.Source == Source.RSS);
            }
        }

        #endregion

        #region Public Methods

        public override void OnNavigatedTo(NavigationEventArgs navigationEventArgs, NavigationContext context, IDictionary<string, object> state, bool firstLoad)
        {
            base.OnNavigatedTo(navigationEventArgs, context, state, firstLoad);
            var query = context.QueryString;
            try
            {
                // A missing key throws from the indexer and a bad value throws from the parse;
                // either way the page goes back. A list value of -1 means the unfiltered activity
                // list (see LoadViewModelData).
                navigationSource = Utilities.EnumParse<Source>(query["source"], true);
                navigationId = query["id"];
                navigationListIndex = int.Parse(query["list"]);
            }
            catch
            {
                GoBack();
            }
        }

        public override void OnNavigatingFrom(NavigatingCancelEventArgs cancelArgs, IDictionary<string, object> state)
        {
            base.OnNavigatingFrom(cancelArgs, state);
            // Work is skipped when another handler cancelled the navigation, since the page stays
            // open; otherwise the Read flags set by the Activity setter are saved with the
            // activities.
            if (!cancelArgs.Cancel)
            {
                ApplicationBarVisibility = Visibility.Collapsed;
                Repository.SaveActivities();
            }
            
        }

        public override void LoadViewModelData(bool isFirstLoad)
        {
            base.LoadViewModelData(isFirstLoad);
            if (isFirstLoad)
            {
                ActivityList = Repository.Activities;
                // A non-negative index selects a filtered list, for example list=2 uses
                // Repository.FilteredLists[2]; a negative index keeps all activities.
                if (navigationListIndex >= 0)
                {
                    ActivityList = Repository.FilteredLists[navigationListIndex].Activities;
                }

                // The query is lazy, so idx is incremented only for the elements FirstOrDefault
                // actually enumerates. With a match at position 2, elements 0, 1 and 2 are visited
                // and idx goes -1, 0, 1, 2, giving ActivityIndex 2.
                int idx = -1;
                var comboList =
                    from act in ActivityList
                    select new {act, idx= idx++};

                var matchingActivities =
                    from a in comboList
                    where a.act.SocialActivity.FeedSource.Source == navigationSource && a.act.SocialActivity.Id == navigationId
                    select a.act;

                ISocialActivityWrapper navActivity = matchingActivities.FirstOrDefault();
                // Set here, before Activity is assigned in ViewModelLoadComplete, so the
                // previous/next enabling computed there uses the right index.
                ActivityIndex = idx;

                if (navActivity != null)
                {
                    navigationActivity = navActivity;
                }
            }
        }

        #endregion

        #region BitLy

        #region ActivityUrl

        private void ShortenActivityUrl()
        {
            // Nothing is shortened when Bitly is off. Share, Tweet and Email then read
            // ShortenedUrl as it stands.
            if (!Repository.BitlyEnabled)
                return;

            if (Activity != null && !Activity.SocialActivity.HasShortenedUrl)
            {
                BitLyHelper.ShortenUrl(Activity.SocialActivity.Url, SecuritySettings.Instance.BitLyUserName, SecuritySettings.Instance.BitLyApiKey, ShortenCallback);
            }
        }

        /// <summary>
        /// Writes to whichever activity is current when the Bitly call completes.
        /// </summary>
        private void ShortenCallback(string shortenedUrl)
        {
            Activity.SocialActivity.ShortenedUrl = shortenedUrl;
        }
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// The compose mode currently open; set by the command methods before DisplayTextEntry.
        /// </summary>
        private PostType PostAction { get; set; }

        public string ShareViaText
        {
            get
            {
                return _ShareViaText;
            }
            set
            {
                if (ShareViaText == value)
                {
                    return;
                }
                _ShareViaText = value;
                RaisePropertyChanged(() => ShareViaText);
            }
        }

        public Visibility CharactersRemainingVisibility
        {
            get
            {
                return _CharactersRemainingVisibility;
            }
            set
            {
                if (CharactersRemainingVisibility == value)
                {
                    return;
                }
                _CharactersRemainingVisibility = value;
                RaisePropertyChanged(() => CharactersRemainingVisibility);
            }
        }


        public int CharactersRemaining
        {
            get
            {
                return _CharactersRemaining;
            }
            set
            {
                if (CharactersRemaining == value)
                {
                    return;
                }
                _CharactersRemaining = value;
                RaisePropertyChanged(() => CharactersRemaining);
            }
        }

        public Visibility ShareVisibility
        {
            get
            {
                return _ShareVisibility;
            }
            set
            {
                if (ShareVisibility == value)
                {
                    return;
                }
                _ShareVisibility = value;
                RaisePropertyChanged(() => ShareVisibility);
            }
        }

        public string TextToPost
        {
            get
            {
                return _TextToPost;
            }
            set
            {
                if (TextToPost == value)
                {
                    return;
                }
                _TextToPost = value;
                RaisePropertyChanged(() => TextToPost);
                // The count is kept only for Twitter modes. Command methods set TextToPost before
                // DisplayTextEntry makes the counter visible, so DisplayTextEntry recomputes it.
                // The value can go negative, e.g. 150 characters gives -10.
                if (CharactersRemainingVisibility == Visibility.Visible)
                {
                    CharactersRemaining = 140 - TextToPost.Length;
                }
            }
        }


        #region Activity

        public Visibility AdsVisibility
        {
            // Ads show only when the configuration holds an ad application id and the app runs in
            // trial mode.
            get { return Utilities.ToVisibility(!string.IsNullOrEmpty(Configuration.AdGacAppId) && IsInTrialMode); }
        }

        public Guid AdGacAppId
        {
            get { return Repository.AdGacAppId; }
        }

        public ISocialActivityWrapper Activity
        {
            get { return activity; }
            set
            {
                if (Activity == value)
                {
                    return;
                }
                activity = value;
                RaisePropertyChanged(() => Activity);

                // Viewing an activity marks it read. The toolbar is rebuilt only once it is
                // visible; on first load ViewModelLoadComplete handles the setup itself.
                if (Activity != null)
                {
                    Activity.SocialActivity.Read = true;
                    if (ApplicationBarVisibility == Visibility.Visible)
                    {
                        SetupApplicationBar();
                    }
                }
            }
        }

        public ObservableCollection<ISocialActivityWrapper> ActivityList
        {
            get { return _ActivityList; }
            set
            {
                if (ActivityList == value)
                {
                    return;
                }
                _ActivityList = value;
                RaisePropertyChanged(() => ActivityList);
            }
        }

        public int ActivityIndex
        {
            get { return _ActivityIndex; }
            set
            {
                if (ActivityIndex == value)
                {
                    return;
                }
                _ActivityIndex = value;
                RaisePropertyChanged(() => ActivityIndex);
            }
        }

        #region Visibility

        /// <summary>
        /// Titles are shown only for RSS activities.
        /// </summary>
        public Visibility ActivityTitleVisibility
        {
            get
            {
                bool isVisible = Activity != null && Activity.SocialActivity.FeedSource.Source == Source.RSS;
                return Utilities.ToVisibility(isVisible);
            }
        }

        #endregion

        #endregion

        #region UI

        protected ReaderConfiguration Configuration { get; private set; }

        public override void ViewModelLoadComplete(bool isFirstLoad)
        {
            base.ViewModelLoadComplete(isFirstLoad);
            // All action items start hidden so SetupApplicationBar can show just those that fit
            // the activity's source.
            HideAllApplicationBarItems();
            if (Activity != null)
            {
                SetupApplicationBar();
            }
            ShowApplicationBar();
            // Assigning the navigated activity triggers the setter, which marks it read and, if
            // the bar is visible by now, sets up the toolbar for it.
            Activity = navigationActivity;
            ShortenActivityUrl();
        }

        /// <summary>
        /// Hook for derived pages; this base version does nothing.
        /// </summary>
        protected virtual void ShowApplicationBar()
        {
        }

        /// <summary>
        /// The names must match the item names the view's toolbar handlers look up.
        /// </summary>
        private void HideAllApplicationBarItems()
        {
            Utilities.SafeRaise(HideApplicationBarItemByName, this, "comment");
            Utilities.SafeRaise(HideApplicationBarItemByName, this, "retweet");
            Utilities.SafeRaise(HideApplicationBarItemByName, this, "share");
            Utilities.SafeRaise(HideApplicationBarItemByName, this, "reply");
            Utilities.SafeRaise(HideApplicationBarItemByName, this, "reply all");
            Utilities.SafeRaise(HideApplicationBarItemByName, this, "email");
            Utilities.SafeRaise(HideApplicationBarItemByName, this, "ok");
            Utilities.SafeRaise(HideApplicationBarItemByName, this, "cancel");
            Utilities.SafeRaise(HideApplicationBarItemByName, this, "tweet");
        }

        /// <summary>
        /// Shows action items by feed source, each gated by the Facebook or Twitter enabled flag;
        /// email is never gated. It only shows and enables items and hides none; hiding is done by
        /// HideAllApplicationBarItems.
        /// </summary>
        private void SetupApplicationBar()
        {
            if (Activity == null)
            {
                return;
            }
            switch (Activity.SocialActivity.FeedSource.Source)
            {
                case Source.RSS:
                case Source.Atom:
                    DoFacebookAction(() => Utilities.SafeRaise(ShowApplicationBarItemByName, this, "share"));
                    Utilities.SafeRaise(ShowApplicationBarItemByName, this, "email");
                    DoTwitterAction(() => Utilities.SafeRaise(ShowApplicationBarItemByName, this, "tweet"));
                    break;
                case Source.Twitter:
                    DoTwitterAction(() => Utilities.SafeRaise(ShowApplicationBarItemByName, this, "retweet"));
                    DoTwitterAction(() => Utilities.SafeRaise(ShowApplicationBarItemByName, this, "reply"));
                    DoTwitterAction(() => Utilities.SafeRaise(ShowApplicationBarItemByName, this, "reply all"));
                    DoTwitterAction(() => Utilities.SafeRaise(ShowApplicationBarItemByName, this, "tweet"));
                    break;
                case Source.Facebook:
                    DoFacebookAction(() => Utilities.SafeRaise(ShowApplicationBarItemByName, this, "comment"));
                    DoFacebookAction(() => Utilities.SafeRaise(ShowApplicationBarItemByName, this, "share"));
                    Utilities.SafeRaise(ShowApplicationBarItemByName, this, "email");
                    DoTwitterAction(() => Utilities.SafeRaise(ShowApplicationBarItemByName, this, "tweet"));
                    break;
            }
            // Enables previous above index 0 and next below the last index; with 5 activities and
            // index 4, next is disabled. Previous and Next depend on this because they do no
            // bounds check of their own.
            Utilities.SafeRaise(EnableApplicationBarItemByName, this, "previous", ActivityIndex > 0);
            Utilities.SafeRaise(EnableApplicationBarItemByName, this, "next", ActivityIndex < ActivityList.Count - 1);
        }

        private void DoFacebookAction(Action action)
        {
            DoConditionalAction(() => Repository.FacebookEnabled, action);
        }

        private void DoTwitterAction(Action action)
        {
            DoConditionalAction(() => Repository.TwitterEnabled, action);
        }

        /// <summary>
        /// Evaluates the predicate when called, so the current repository flag is used each time
        /// the toolbar is built.
        /// </summary>
        private void DoConditionalAction(Func<bool> predicate, Action action)
        {
            if (predicate())
            {
                action();
            }
        }

        private void DisplayTextEntry()
        {
            // Facebook and email modes have no length limit, so the counter is hidden; Twitter
            // modes show it and recompute it from the text prefilled by the calling command.
            switch (PostAction)
            {
                case PostType.Comment:
                case PostType.Share:
                case PostType.Email:
                    CharactersRemainingVisibility = Visibility.Collapsed;
                    break;
                case PostType.Retweet:
                case PostType.Tweet:
                case PostType.Reply:
                case PostType.ReplyAll:
                    CharactersRemainingVisibility = Visibility.Visible;
                    CharactersRemaining = 140 - (TextToPost ?? string.Empty).Length;
                    break;

            }
            // The toolbar switches to just ok and cancel while the compose box is open.
            HideAllApplicationBarItems();
            Utilities.SafeRaise(ShowApplicationBarItemByName, this, "ok");
            Utilities.SafeRaise(ShowApplicationBarItemByName, this, "cancel");
            ShareVisibility = Visibility.Visible;
        }

        public void Comment()
        {
            // Without a stored Facebook login this opens the login page and leaves the compose box
            // closed.
            if (!ValidateFacebookCredentials())
            {
                return;
            }

            PostAction = PostType.Comment;
            ShareViaText = "Add Comment (Facebook)";
            TextToPost = "";
            DisplayTextEntry();
        }

        public void Share()
        {
            if (!ValidateFacebookCredentials())
            {
                return;
            }

            PostAction = PostType.Share;
            ShareViaText = "Share on wall (Facebook)";
            // The enum name is concatenated, e.g. "Facebook post (short url)".
            TextToPost = Activity.SocialActivity.FeedSource.Source + " post (" + Activity.SocialActivity.ShortenedUrl + ")";
            DisplayTextEntry();

        }

        /// <summary>
        /// On false, the caller returns at once; the user must start the command again after
        /// logging in.
        /// </summary>
        private bool ValidateFacebookCredentials()
        {
            if (SecuritySettings.Instance.FacebookUserInfo == null)
            {
                Utilities.Navigate(this, "/Pages/FacebookPage", "DalsaBex.Security", null);
                return false;
            }
            return true;
        }

        private bool ValidateTwitterCredentials()
        {
            if (SecuritySettings.Instance.TwitterUserInfo == null)
            {
                Utilities.Navigate(this, "/Pages/TwitterPage", "DalsaBex.Security", null);
                return false;
            }
            return true;
        }

        public void Tweet()
        {
            if (!ValidateTwitterCredentials())
            {
                return;
            }

            PostAction = PostType.Tweet;
            ShareViaText = "Twitter";
            if (Activity.SocialActivity.FeedSource.Source != Source.Twitter)
            {
                // Shared posts from other sources start with their short URL plus a space, so the
                // user can type after it; tweets start empty.
                TextToPost = Activity.SocialActivity.ShortenedUrl + " ";
            }
            else
            {
                TextToPost = "";
            }
            DisplayTextEntry();
        }

        public void Retweet()
        {
            if (!ValidateTwitterCredentials())
            {
                return;
            }

            PostAction = PostType.Retweet;
            ShareViaText = "Twitter";
            // The check ignores case, so "rt @bob hi" is kept unchanged, while "hello" becomes
            // "RT:hello".
            if (!(Activity.SocialActivity.Description.StartsWith("RT", StringComparison.OrdinalIgnoreCase)))
            {
                TextToPost = "RT:" + Activity.SocialActivity.Description;
            }
            else
            {
                TextToPost = Activity.SocialActivity.Description;
            }
            DisplayTextEntry();

        }

        public void Reply()
        {
            if (!ValidateTwitterCredentials())
            {
                return;
            }

            PostAction = PostType.Reply;
            ShareViaText = "Twitter";
            TextToPost = Activity.SocialActivity.Author;
            DisplayTextEntry();
        }

        #region ReplyAll

        public void ReplyAll()
        {
            if (!ValidateTwitterCredentials())
            {
                return;
            }

            PostAction = PostType.ReplyAll;
            ShareViaText = "Twitter";
            TextToPost = Authors;
            DisplayTextEntry();
        }

        public string Authors
        {
            get
            {
                string allText = Activity.SocialActivity.Description;

                int startIdx = 0;
                List<string> authors = new List<string>();
                while (startIdx < allText.Length && (startIdx = allText.IndexOf("@", startIdx)) >= 0)
                {
                    int spaceExpected = allText.IndexOf(" ", startIdx);
                    if (spaceExpected >= 0)
                    {
                        authors.Add(allText.Substring(startIdx, spaceExpected - startIdx).ToLower());
                    }
                    else
                    {
                        authors.Add(allText.Substring(startIdx).ToLower());
                    }
                    // Moving one past the found "@" makes the next IndexOf find the following
                    // mention instead of the same one.
                    startIdx++;
                }
                authors.Add(Activity.SocialActivity.Author.ToLower());

                StringBuilder authorList = new StringBuilder();
                authors.Distinct().DoForEach(author =>
                                                 {
                                                     if (authorList.Length > 0)
                                                     {
                                                         authorList.Append(" ");
                                                     }
                                                     authorList.Append(author);
                                                 });

                return authorList.ToString();
            }
        }

        #endregion

        private string FullText
        {
            get { return TextToPost; }
        }

        /// <summary>
        /// Closes the compose box and puts back the action items for the current activity in place
        /// of ok and cancel.
        /// </summary>
        private void HideTextEntry()
        {
            Utilities.SafeRaise(HideApplicationBarItemByName, this, "ok");
            Utilities.SafeRaise(HideApplicationBarItemByName, this, "cancel");
            ShareVisibility = Visibility.Collapsed;
            SetupApplicationBar();
        }

        /// <summary>
        /// Dispatches by PostAction. Each helper reports back through a completion callback, which
        /// then switches to the UI thread.
        /// </summary>
        public void Post()
        {
            if (PostAction == PostType.Comment)
            {
                FacebookHelper.CommentOnPost(SecuritySettings.Instance.FacebookUserInfo, Activity.SocialActivity.Id, FullText,
                                             PostCommentComplete);
            }
            else if (PostAction == PostType.Share)
            {
                FacebookHelper.PostToWall(SecuritySettings.Instance.FacebookUserInfo, FullText, PostToWallComplete);
            }
            else if (PostAction == PostType.Retweet || PostAction == PostType.Tweet ||
                     PostAction == PostType.Reply || PostAction == PostType.ReplyAll)
            {
                TwitterHelper.PostStatusUpdate(SecuritySettings.Instance.TwitterUserInfo, FullText, PostTweetComplete);
            }
        }

        private void PostToWallComplete(bool success)
        {
            // The callback may arrive off the UI thread, so the message box and toolbar changes
            // are marshalled through BeginInvoke. On failure the compose box stays open so the
            // user can retry.
            Utilities.BeginInvoke(this, () =>
               {
                   if (success)
                   {
                       MessageBox.Show("Post was successful.");
                       HideTextEntry();
                   }
                   else
                   {
                       MessageBox.Show("Unable to post comment to your Facebook wall");
                   }
               });
        }

        private void PostTweetComplete(bool success)
        {
            Utilities.BeginInvoke(this, () =>
               {
                   if (success)
                   {
                       MessageBox.Show("Tweet was successful.");
                       HideTextEntry();
                   }
                   else
                   {
                       MessageBox.Show("Unable to send tweet");
                   }
               });
        }

        private void PostCommentComplete(bool success)
        {
            Utilities.BeginInvoke(this, () =>
           {
               if (success)
               {
                   MessageBox.Show("Post was successful.");
               }
               else
               {
                   string message;
                   // Offers to open the post in the browser, with a message chosen by the
                   // DoesntLike flag; unlike the wall and tweet callbacks, the compose box closes
                   // whether or not the post worked.
                   if (SecuritySettings.Instance.FacebookUserInfo.DoesntLike)
                   {
                       message = "In order to comment on a post you have to 'Facebook Like' this page'. Do you wish to proceed to this Facebook page so you can Like it?";
                   }
                   else
                   {
                       message = "Unable to post comment, would you like to proceed to this Facebook page so that you can leave a comment?";
                   }
                   if (MessageBox.Show(message, "Visit on Facebook?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                   {
                       new WebBrowserTask { URL = Activity.SocialActivity.Url }.Show();
                   }
               }
               HideTextEntry();
           });
        }

        #endregion

        #endregion

        #region Events

        #region Bar

        /// <summary>
        /// The view subscribes to these and acts on the toolbar item with the given name; the
        /// enable event also carries the enabled flag.
        /// </summary>
        public event EventHandler<ParameterEventArgs<string>> HideApplicationBarItemByName;
        public event EventHandler<ParameterEventArgs<string>> ShowApplicationBarItemByName;
        public event EventHandler<DualParameterEventArgs<string, bool>> EnableApplicationBarItemByName;
        public event EventHandler<TripleParameterEventArgs<string, string, string>> UpdateApplicationBarItemByName;

        #endregion

        #endregion

        #region Commands

        #region TextEntry

        public void Cancel()
        {
            HideTextEntry();
        }

        /// <summary>
        /// Opens the phone's mail composer directly instead of the in-page compose box. The subject
        /// is "Shared: title", or just "Shared" when the title is empty.
        /// </summary>
        public void Email()
        {
            PostAction = PostType.Email;
            new EmailComposeTask
            {
                Subject = "Shared" + (!string.IsNullOrEmpty(Activity.SocialActivity.Title) ? ": " + Activity.SocialActivity.Title : ""),
                Body = Activity.SocialActivity.FeedSource.Source + " post (" + Activity.SocialActivity.ShortenedUrl + ")\r\n\r\n"
            }.Show();
        }

        #endregion

        #endregion

        #region overrides

        public override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            // While the compose box is open, Back closes it and stays on the page.
            if (ShareVisibility == Visibility.Visible)
            {
                e.Cancel = true;
                HideTextEntry();
            }
        }

        #endregion

        #region App Bar Functions

        public void OpenAuthor()
        {
            // Only authors starting with "@" are treated as Twitter handles and opened as a
            // profile URL; other authors do nothing.
            if (Activity.SocialActivity.Author.StartsWith("@"))
            {
                Utilities.DisplayInWebBrowser("http://twitter.com/" + Activity.SocialActivity.Author);
            }
        }

        public void OpenInBrowser()
        {
            Utilities.DisplayInWebBrowser(Activity.SocialActivity.Url);
        }

        public void Previous()
        {
            // The index changes first so that the Activity setter's toolbar refresh enables
            // previous and next for the new position.
            ActivityIndex -= 1;
            Activity = ActivityList[ActivityIndex];
        }

        public void Next()
        {
            ActivityIndex += 1;
            Activity = ActivityList[ActivityIndex];
        }
        #endregion
    }
}
