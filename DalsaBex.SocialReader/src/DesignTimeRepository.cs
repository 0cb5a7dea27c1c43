/*
 * Implements the repository contract with fixed sample data and constant settings instead of
 * loaded feeds. Reading Activities builds six sample activities, wraps them, and distributes the
 * wrappers into the three lists that FilteredLists creates lazily on first use. Reading Activities
 * therefore changes the contents of FilteredLists, and each read replaces what the previous read
 * put there. Refresh and SaveActivities do nothing, and neither event is raised here. The trial,
 * ads and service members return constants, and the date members are computed from the clock on
 * each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DalsaBex.SocialReader.Lists;
using System.ComponentModel;
using System.Collections.ObjectModel;
using DalsaBex.Security;
using Microsoft.Phone.Shell;
using DalsaBex;

namespace DalsaBex.SocialReader
{
    class DesignTimeRepository : IRepository
    {
        /// <summary>
        /// Stays null until the FilteredLists getter first runs; after that the same list and list
        /// objects are reused.
        /// </summary>
        private  List<FilteredActivityList> filteredLists;

        /// <summary>
        /// Constant false, which matches IsUpdatingChanged never being raised in this class.
        /// </summary>
        public bool IsUpdating
        {
            get { return false;}
        }

        /// <summary>
        /// Stored and returned as set, but nothing in this class reads it.
        /// </summary>
        public int MaximumActivitiesToCache
        {
            get;
            set;
        }

        public int UpdateThresholdInMilliseconds
        {
            get;
            set;
        }

        /// <summary>
        /// The source names are ignored; no data is fetched and no event fires.
        /// </summary>
        public void Refresh(params string[] onDemandSourcesByName)
        {
        }

        public event EventHandler IsUpdatingChanged;

        public ReaderConfiguration Configuration
        {
            get;
            set;
        }

        /// <summary>
        /// Never raised here, so subscribers receive nothing from this repository.
        /// </summary>
        public event EventHandler<ParameterEventArgs<SocialActivity>> SocialFeedLoaded;

        public ObservableCollection<ISocialActivityWrapper> Activities
        {
            get
            {
                // Six samples, two per source kind (Twitter, Facebook, RSS). TimeStamp is taken at
                // each read, so the values move with the clock. Only the first RSS item carries
                // enclosures: one image and one video.
                var sampleActivities = new[]{
                    new SocialActivity{FeedSource=new SocialSource{Source=Source.Twitter,Name="Sample Twitter"}, 
                                            Title="SampleUser: @otheruser sorry, I don't follow you? ; )", Description="Long post from Sam's twitter account for ya'll", TimeStamp=System.DateTime.Now},
                    new SocialActivity{FeedSource=new SocialSource{Source=Source.Facebook,Name="Sample FB"},Title="SampleUser: @otheruser sorry, I don't follow you? ; )", Description="Long post from Sam's facebook account for ya'll", TimeStamp=System.DateTime.Now},
                    new SocialActivity{FeedSource=new SocialSource{Source=Source.RSS,Name="Sample Blog"}, Title="Sample blog post",  Description="SampleUser: @otheruser sorry, I don't follow you? ; )", TimeStamp=System.DateTime.Now, 
                                        Enclosures=new[]{new Enclosure{ Type=EnclosureOptions.Image, Url="http://img.skysports.com/11/04/128x67/Danny-Higginbotham-Stoke-City-Premier-League-_2581781.jpg"},
                                                            new Enclosure{ Type=EnclosureOptions.Video, Url= "http://media.ch9.ms/ch9/114f/6fc7d374-7d31-405c-b6c5-9eb80149114f/Defrag00304_ch9.wmv" }}},
                    new SocialActivity{FeedSource=new SocialSource{Source=Source.Twitter,Name="Sample Twitter"}, 
                                            Title="SampleUser: @otheruser sorry, I don't follow you? ; )", Description="Long post from Sam's twitter account for ya'll", TimeStamp=System.DateTime.Now},
                    new SocialActivity{FeedSource=new SocialSource{Source=Source.Facebook,Name="Sample FB"},Title="SampleUser: @otheruser sorry, I don't follow you? ; )", Description="Long post from Sam's facebook account for ya'll", TimeStamp=System.DateTime.Now},
                    new SocialActivity{FeedSource=new SocialSource{Source=Source.RSS,Name="Sample blog"}, Title="Sample blog post",  Description="SampleUser: @otheruser sorry, I don't follow you? ; )", TimeStamp=System.DateTime.Now}};
                    

                // Each sample is wrapped with TrialModeOverVisibility collapsed. The collection
                // returned by Utilities.Fill is what gets distributed and returned, and it is new
                // on every read.
                var activitiesCollection = Utilities.Fill(new ObservableCollection<ISocialActivityWrapper>(),
                    sampleActivities.Select<SocialActivity, ISocialActivityWrapper>(a => new SocialActivityWrapper { SocialActivity = a, TrialModeOverVisibility=Visibility.Collapsed })
                );

                // Clearing first keeps repeated reads from piling duplicate wrappers into the
                // lists.
                foreach (var activityList in FilteredLists)
                    activityList.Activities.Clear();
                // An item goes into every list whose rule accepts it. With the three rules below,
                // each sample lands in exactly one list, giving two entries each in Facebook,
                // Twitter and Blog, in sample order.
                foreach (var item in activitiesCollection)
                    foreach (var activityList in FilteredLists)
                        if (activityList.FilterRule(item.SocialActivity))
                            activityList.Activities.Add(item);

                // The filtered lists now hold the same wrapper objects as this collection, not
                // copies.
                return activitiesCollection;
            }
        }

        public List<FilteredActivityList> FilteredLists
        {
            get
            {
                // The null check means the rules are built once, so lists filled by Activities
                // remain reachable through later reads.
                if(filteredLists==null)
                {
filteredLists=new List<FilteredActivityList>();
                filteredLists.Add(new FilteredActivityList { ListName = "Facebook", FilterRule = act => act.FeedSource.Source == Source.Facebook });
                filteredLists.Add(new FilteredActivityList { ListName = "Twitter", FilterRule = act => act.FeedSource.Source == Source.Twitter });
                // Blog accepts both feed formats, RSS and Atom.
                filteredLists.Add(new FilteredActivityList { ListName = "Blog", FilterRule = act => act.FeedSource.Source == Source.RSS || act.FeedSource.Source == Source.Atom });
                }
                

                return filteredLists;

            }
        }

        public Guid AdGacAppId
        {
            get { return Guid.Empty; }
        }

        public System.Windows.Visibility AdsVisibility
        {
            get { return Visibility.Visible; }
        }



        /// <summary>
        /// Returns the current time on every read rather than a stored first-run date.
        /// </summary>
        public DateTime FirstRun
        {
            get { return DateTime.Now; }
        }

        public DateTime TrialExpiresOn
        {
            // Always three days after the moment of the read, so the expiry never arrives.
            get { return DateTime.Now.AddDays(3); }
        }

        public DateTime FullFunctionalityTrialExpiresOn
        {
            get { return DateTime.Now.AddDays(3); }
        }
        /// <summary>
        /// The four mode flags are all false, while the three visibility members below are all
        /// Visible; each is a separate constant.
        /// </summary>
        public bool IsInFullFunctionalityTrialMode
        {
            get { return false; }
        }

        public bool IsInTrialMode
        {
            get { return false; }
        }

        public bool IsInTrialPeriod
        {
            get { return false; }
        }

        public bool IsInFullMode
        {
            get { return false; }
        }


        public Visibility FullFunctionalityVisibility
        {
            get { return Visibility.Visible; }
        }

        public Visibility LimitedFunctionalityVisibility
        {
            get { return Visibility.Visible; }
        }

        public Visibility TrialPeriodOverVisibility
        {
            get { return Visibility.Visible; }
        }


        public bool TwitterEnabled
        {
            get { return true; }
        }

        public bool FacebookEnabled
        {
            get { return true; }
        }

        public bool BitlyEnabled
        {
            get { return true; }
        }



        /// <summary>
        /// Derived from the constant flags above through the ToVisibility extension.
        /// </summary>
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

        /// <summary>
        /// Does nothing; nothing is persisted.
        /// </summary>
        public void SaveActivities()
        {
        }
    }
}
