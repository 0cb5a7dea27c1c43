/*
 * Shared base view model for reader pages: it exposes ad and trial values taken from the
 * repository and passes application bar requests on as events. The trial and ad properties read
 * through to the repository on every access, while the configuration is looked up once, from
 * application resources, in the constructor. The protected helpers let subclasses show, hide,
 * rename or enable a bar item by raising the matching event, leaving the page to act on it.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using DalsaBex.BaseClasses;
using DalsaBex.Interfaces;
using DalsaBex.SocialReader.Lists;


namespace DalsaBex.SocialReader.Pages
{
  public class SocialReaderViewModelBase<TSocialRepository> : TypedViewModelBase<TSocialRepository>, IApplicationBarViewModel
    where TSocialRepository : IRepository
  {
    protected ReaderConfiguration Configuration { get; private set; }


    public Guid AdGacAppId { get { return Repository.AdGacAppId; } }

    public virtual Visibility AdsVisibility
    {
      get
      {
        // Ads stay collapsed when not in trial mode or while still in the trial period; only the
        // remaining case uses the repository's own setting.
        if (!Repository.IsInTrialMode || Repository.IsInTrialPeriod)
          return Visibility.Collapsed;

        return Repository.AdsVisibility;
      }
    }

    public override bool IsInTrialMode { get { return Repository.IsInTrialMode; } }


    public SocialReaderViewModelBase(TSocialRepository repository, IDispatcher dispatcher, INavigation navigation)
      : base(repository, dispatcher, navigation)
    {
      // The as cast gives null when the resource is not a ReaderConfiguration, so Configuration
      // can be null.
      Configuration = Application.Current.Resources["Configuration"] as ReaderConfiguration;
      ApplicationBarVisibility = Visibility.Collapsed;
    }


    #region Implementation of IApplicationBarViewModel


    public event EventHandler<ParameterEventArgs<string>> HideApplicationBarItemByName;
    public event EventHandler<ParameterEventArgs<string>> ShowApplicationBarItemByName;
    public event EventHandler<DualParameterEventArgs<string, bool>> EnableApplicationBarItemByName;
    public event EventHandler<TripleParameterEventArgs<string, string, string>> UpdateApplicationBarItemByName;

    protected void ShowApplicationBarItem(string name)
    {
      Utilities.SafeRaise(ShowApplicationBarItemByName, this, name);
    }

    protected void HideApplicationBarItem(string name)
    {
      Utilities.SafeRaise(HideApplicationBarItemByName, this, name);
    }

    protected void ChangeApplicationBarItem(string oldName, string newName, string newIcon)
    {
      Utilities.SafeRaise(UpdateApplicationBarItemByName, this, oldName, newName, newIcon);
    }

    protected void ToggleApplicationBarIsEnabled(string name, bool isEnabled)
    {
      Utilities.SafeRaise(EnableApplicationBarItemByName, this, name, isEnabled);
    }
    #endregion

    public virtual string ApplicationTitle { get { return Utilities.ApplicationTitle.ToUpper(); } }
  }
}
