/*
 * Declares what a social-reader repository exposes: update state with its change event, a
 * feed-loaded event, the activity collection and its filtered lists, caching and refresh settings,
 * and the trial, ads and per-service flags that views bind to.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DalsaBex.SocialReader.Lists;

namespace DalsaBex.SocialReader
{
    public interface IRepository :DalsaBex.Interfaces.IBaseRepository
    {

        bool IsUpdating { get; }
        event EventHandler IsUpdatingChanged;
        ReaderConfiguration Configuration { get; set; }

   

        event EventHandler<ParameterEventArgs<SocialActivity>> SocialFeedLoaded;

        System.Collections.ObjectModel.ObservableCollection<ISocialActivityWrapper> Activities { get; }

     

        int MaximumActivitiesToCache { get; set; }

        int UpdateThresholdInMilliseconds { get; set; }

        /// <summary>
        /// Takes any number of source names, including none.
        /// </summary>
        void Refresh(params string[] onDemandSourcesByName);

        /// <summary>
        /// Lists whose filter rules decide which activities each one holds.
        /// </summary>
        List<FilteredActivityList> FilteredLists { get; }

    

        Guid AdGacAppId { get;}

        Visibility AdsVisibility { get;}

        DateTime FirstRun { get;}

        DateTime TrialExpiresOn { get;  }

        DateTime FullFunctionalityTrialExpiresOn { get; }
        bool IsInFullFunctionalityTrialMode { get; }

        bool IsInTrialMode { get;  }

        bool IsInTrialPeriod { get; }

        bool IsInFullMode { get; }


        Visibility FullFunctionalityVisibility { get; }

        Visibility LimitedFunctionalityVisibility { get; }

        Visibility TrialPeriodOverVisibility { get; }


        bool TwitterEnabled { get; }

        bool FacebookEnabled { get; }

        bool BitlyEnabled { get; }


        Visibility TwitterEnabledVisibility { get; }

        Visibility FacebookEnabledVisibility { get; }

        Visibility BitlyEnabledVisibility { get; }

        void SaveActivities();

    }
}
