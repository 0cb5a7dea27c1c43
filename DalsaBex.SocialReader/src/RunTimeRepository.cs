/*
 * The repository that the locator creates at run time. Refresh downloads each configured source
 * through its ISourceUrl and parser, adds the new activities, newest first, to Activities and to
 * each filtered list that takes them, and caches each source's activities through ReaderSettings;
 * a new repository starts from that cache. The trial members follow the store licence and the
 * configured trial lengths, counted from the first run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using DalsaBex.Security;
using DalsaBex.SocialReader.Lists;
using DalsaBex.SocialReader.Parsers;
using DalsaBex.SocialReader.SourceUrls;

namespace DalsaBex.SocialReader
{
    /// <summary>
    /// Activities, lastDownloaded and the filtered lists are changed by the caller of Refresh,
    /// Activities and LoadCache, and by download answers that are queued to the UI thread, with no
    /// lock of their own.
    /// </summary>
    public class RunTimeRepository : IRepository
    {
        /// <summary>
        /// Time zone names that DateTime.Parse does not read, each with the offset that replaces it.
        /// </summary>
        public static readonly string[][] TimeZones =
        {
            new[] { "EST", "-0500" }, new[] { "EDT", "-0400" }, new[] { "CST", "-0600" }, new[] { "CDT", "-0500" },
            new[] { "MST", "-0700" }, new[] { "MDT", "-0600" }, new[] { "PST", "-0800" }, new[] { "PDT", "-0700" }
        };

        /// <summary>
        /// Download looks up each kind of source here and in Parsers, and the dictionary indexer
        /// throws KeyNotFoundException for a kind that is missing, so every kind a configuration
        /// uses needs an entry in both.
        /// </summary>
        private static readonly Dictionary<Source, ISourceUrl> SourceUrls = new Dictionary<Source, ISourceUrl>
        {
            { Source.Facebook, new FacebookSourceUrl() }, { Source.Twitter, new TwitterSourceUrl() },
            { Source.RSS, new RssSourceUrl() }, { Source.Atom, new AtomSourceUrl() }
        };

        /// <summary>
        /// These parsers build plain SocialActivity objects, and being static they are shared by
        /// every repository instance, as are the URL builders above.
        /// </summary>
        private static readonly Dictionary<Source, ISourceParser> Parsers = new Dictionary<Source, ISourceParser>
        {
            { Source.Facebook, new FacebookParser<SocialActivity>() }, { Source.Twitter, new TwitterParser<SocialActivity>() },
            { Source.RSS, new RssParser<SocialActivity>() }, { Source.Atom, new AtomParser<SocialActivity>() }
        };

        /// <summary>
        /// The master list, kept newest first, holds at most one wrapper per source name and
        /// activity Id; the filtered lists hold these same wrapper objects.
        /// </summary>
        private readonly ObservableCollection<ISocialActivityWrapper> activities = new ObservableCollection<ISocialActivityWrapper>();
        /// <summary>
        /// Add offers each new activity to every list here, so a list joined later does not receive
        /// the activities already loaded.
        /// </summary>
        private readonly List<FilteredActivityList> filteredLists = new List<FilteredActivityList>();
        /// <summary>
        /// Only a successful download stamps a source, so a source that keeps failing is fetched
        /// again on each Refresh once its last success, if any, is older than the threshold.
        /// </summary>
        private readonly Dictionary<string, DateTime> lastDownloaded = new Dictionary<string, DateTime>();
        private ReaderConfiguration configuration;
        /// <summary>
        /// Set before the cache is read, so a SocialFeedLoaded handler that reads Activities during
        /// the load does not start a second load.
        /// </summary>
        private bool cacheLoaded;
        /// <summary>
        /// Counts the downloads still outstanding plus one for Refresh itself, and IsUpdating turns
        /// false when it reaches zero.
        /// </summary>
        private int pending;

        public RunTimeRepository()
        {
            // By default each source caches 100 activities and is fetched at most once a minute
            // (60000 ms).
            MaximumActivitiesToCache = 100;
            UpdateThresholdInMilliseconds = 60000;
        }

        /// <summary>
        /// The reader's configuration; its Twitter, Facebook and bit.ly keys are handed to the
        /// security part, whose sign-in pages and helpers use them.
        /// </summary>
        public ReaderConfiguration Configuration
        {
            get { return configuration; }
            set
            {
                configuration = value;
                // A null configuration is stored, but the security settings keep their earlier
                // keys.
                if (value == null)
                    return;
                SecuritySettings.Instance.TwitterApiKey = value.TwitterApiKey;
                SecuritySettings.Instance.TwitterSecret = value.TwitterSecret;
                SecuritySettings.Instance.FacebookApiId = value.FacebookApiId;
                SecuritySettings.Instance.BitLyUserName = value.BitLyUserName;
                SecuritySettings.Instance.BitLyApiKey = value.BitLyApiKey;
            }
        }

        public int MaximumActivitiesToCache { get; set; }

        public int UpdateThresholdInMilliseconds { get; set; }

        public bool IsUpdating { get; private set; }

        public event EventHandler IsUpdatingChanged;

        public event EventHandler<ParameterEventArgs<SocialActivity>> SocialFeedLoaded;

        public ObservableCollection<ISocialActivityWrapper> Activities
        {
            get
            {
                LoadCache();
                return activities;
            }
        }

        public List<FilteredActivityList> FilteredLists
        {
            get { return filteredLists; }
        }

        #region Refresh

        /// <summary>
        /// Downloads every source that is not on demand, and the on-demand ones named, unless it was
        /// downloaded less than UpdateThresholdInMilliseconds ago.
        /// </summary>
        public void Refresh(params string[] onDemandSourcesByName)
        {
            // Configuration must be set by now, because Sources is read below without a null
            // check.
            LoadCache();
            // With the default threshold, a source last fetched 45 s ago is skipped (45000 <
            // 60000) and one fetched 90 s ago is fetched again; an on-demand source is fetched
            // only when its name is passed.
            var sources = Configuration.Sources
                .Where(source => !source.OnDemand || onDemandSourcesByName.Contains(source.Name))
                .Where(source => !lastDownloaded.ContainsKey(source.Name) || (DateTime.Now - lastDownloaded[source.Name]).TotalMilliseconds >= UpdateThresholdInMilliseconds)
                .ToList();

            SetUpdating(true);
            // Two due sources give 3, and the extra count is released by the Downloaded call
            // below, so IsUpdating cannot drop while requests are still being started; with no due
            // source it drops at once (1 - 1 = 0).
            pending = sources.Count + 1;
            foreach (var source in sources)
                Download(source);
            Downloaded();
        }

        private void Download(SocialSource source)
        {
            // Assigned only after ToList has finished the whole parse, so a parse that throws
            // leaves it null and the final callback adds nothing.
            List<SocialActivity> loaded = null;
            HttpHelper.WebRequest(SourceUrls[source.Source].SourceDownloadUrl(source, false), HttpMethod.GET, null,
                (stream, state) => loaded = Parsers[source.Source].Parse(source, stream).ToList(),
                // A source that fails adds nothing and leaves the others.
                (error, state) => { },
                state => Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (loaded != null)
                    {
                        lastDownloaded[source.Name] = DateTime.Now;
                        Add(source, loaded);
                        // Every source's cache is rewritten after each single source's answer.
                        SaveActivities();
                    }
                    // Runs whether or not loaded was set, so a source with no result still counts
                    // down pending.
                    Downloaded();
                }));
        }

        private void Downloaded()
        {
            // Refresh itself and the sources' answers (on the UI thread) count down from two threads.
            if (Interlocked.Decrement(ref pending) == 0)
                SetUpdating(false);
        }

        /// <summary>
        /// IsUpdatingChanged is raised on the calling thread: the thread of Refresh's caller, or
        /// the UI thread when the last answer comes after Refresh has returned.
        /// </summary>
        private void SetUpdating(bool isUpdating)
        {
            IsUpdating = isUpdating;
            IsUpdatingChanged.SafeRaise(this, EventArgs.Empty);
        }

        private void Add(SocialSource source, IEnumerable<SocialActivity> loaded)
        {
            foreach (var activity in loaded)
            {
                // Set before the duplicate test, because both that test and SaveActivities match
                // activities to sources by FeedSource.Name.
                activity.FeedSource = source;
                if (activities.Any(a => a.SocialActivity.FeedSource.Name == source.Name && a.SocialActivity.Id == activity.Id))
                    continue;

                // The visibilities are copied from the licence state at insertion time, and this
                // class does not update them afterwards.
                var wrapper = new SocialActivityWrapper
                {
                    SocialActivity = activity,
                    FullFunctionalityVisibility = FullFunctionalityVisibility,
                    LimitedFunctionalityVisibility = LimitedFunctionalityVisibility,
                    TrialModeOverVisibility = TrialPeriodOverVisibility
                };
                Insert(activities, wrapper);
                // The same wrapper goes into every filtered list whose rule accepts the activity,
                // each list kept newest first by Insert.
                foreach (var list in filteredLists.Where(list => list.FilterRule(activity)))
                    Insert(list.Activities, wrapper);
                SocialFeedLoaded.SafeRaise(this, activity);
            }
        }

        /// <summary>
        /// Inserts the activity after those at least as new, so the list stays newest first.
        /// </summary>
        private static void Insert(ObservableCollection<ISocialActivityWrapper> list, ISocialActivityWrapper wrapper)
        {
            var index = 0;
            // With the list at 10:05, 10:00 and 09:50, a new 10:00 activity stops at index 2,
            // after the equal one and before the older one.
            while (index < list.Count && list[index].SocialActivity.TimeStamp >= wrapper.SocialActivity.TimeStamp)
                index++;
            list.Insert(index, wrapper);
        }

        #endregion

        #region Cache

        private void LoadCache()
        {
            // Runs at most once, and only after a configuration is set.
            if (cacheLoaded || Configuration == null)
                return;
            cacheLoaded = true;
            // Cached activities go through Add, so they get the same duplicate test, ordering and
            // filters as downloaded ones and raise SocialFeedLoaded; a null cache counts as empty.
            foreach (var source in Configuration.Sources)
                Add(source, ReaderSettings.Instance.LoadActivities(source) ?? new SocialActivity[0]);
        }

        /// <summary>
        /// Caches each source's newest activities, at most MaximumActivitiesToCache of them.
        /// </summary>
        public void SaveActivities()
        {
            // Since activities is newest first, Take keeps the newest: with the default of 100, a
            // source with 250 activities caches its 100 newest.
            foreach (var source in Configuration.Sources)
                ReaderSettings.Instance.SaveActivities(activities.Select(a => a.SocialActivity)
                    .Where(a => a.FeedSource.Name == source.Name).Take(MaximumActivitiesToCache).ToArray(), source);
        }

        #endregion

        #region Trial

        public DateTime FirstRun
        {
            get { return ReaderSettings.Instance.FirstRun; }
        }

        public DateTime TrialExpiresOn
        {
            // Expiry counts whole days from the first run: a first run at noon with a 7-day trial
            // expires at noon seven days later.
            get { return FirstRun.AddDays(Configuration.TrialModeLengthInDays); }
        }

        public DateTime FullFunctionalityTrialExpiresOn
        {
            get { return FirstRun.AddDays(Configuration.FullFunctionalityTrialModeLengthInDays); }
        }

        public bool IsInTrialMode
        {
            get { return Utilities.IsInTrialMode(); }
        }

        public bool IsInTrialPeriod
        {
            get { return IsInTrialMode && DateTime.Now < TrialExpiresOn; }
        }

        public bool IsInFullFunctionalityTrialMode
        {
            // Needs a trial still within TrialExpiresOn, the configuration allowing full
            // functionality, and the full-functionality date not yet reached.
            get { return IsInTrialPeriod && Configuration.FullFunctionalityInTrialMode && DateTime.Now < FullFunctionalityTrialExpiresOn; }
        }

        public bool IsInFullMode
        {
            // True for a bought licence, or for a trial that still has its full-functionality
            // days.
            get { return !IsInTrialMode || IsInFullFunctionalityTrialMode; }
        }

        public Visibility FullFunctionalityVisibility
        {
            get { return IsInFullMode.ToVisibility(); }
        }

        public Visibility LimitedFunctionalityVisibility
        {
            get { return (!IsInFullMode && IsInTrialPeriod).ToVisibility(); }
        }

        public Visibility TrialPeriodOverVisibility
        {
            // Checked case by case, exactly one of these three visibilities is Visible for any
            // licence state.
            get { return (IsInTrialMode && !IsInTrialPeriod).ToVisibility(); }
        }

        public Guid AdGacAppId
        {
            get
            {
                Guid id;
                // A missing or malformed id gives Guid.Empty, which AdsVisibility treats as having
                // no ads.
                return Guid.TryParse(Configuration.AdGacAppId, out id) ? id : Guid.Empty;
            }
        }

        public Visibility AdsVisibility
        {
            get { return (IsInTrialMode && AdGacAppId != Guid.Empty).ToVisibility(); }
        }

        #endregion

        #region Networks

        public bool TwitterEnabled
        {
            // A network counts as enabled only when all of its keys are non-empty: Twitter needs
            // both key and secret, and bit.ly needs both key and user name.
            get { return !string.IsNullOrEmpty(Configuration.TwitterApiKey) && !string.IsNullOrEmpty(Configuration.TwitterSecret); }
        }

        public bool FacebookEnabled
        {
            get { return !string.IsNullOrEmpty(Configuration.FacebookApiId); }
        }

        public bool BitlyEnabled
        {
            get { return !string.IsNullOrEmpty(Configuration.BitLyApiKey) && !string.IsNullOrEmpty(Configuration.BitLyUserName); }
        }

        public Visibility TwitterEnabledVisibility
        {
            get { return TwitterEnabled.ToVisibility(); }
        }

        public Visibility FacebookEnabledVisibility
        {
            get { return FacebookEnabled.ToVisibility(); }
        }

        public Visibility BitlyEnabledVisibility
        {
            get { return BitlyEnabled.ToVisibility(); }
        }

        #endregion
    }
}
