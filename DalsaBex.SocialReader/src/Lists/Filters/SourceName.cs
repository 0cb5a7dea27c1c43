using System.Collections.Generic;
using System.Windows.Markup;


namespace DalsaBex.SocialReader.Lists.Filters
{
  [ContentProperty("Names")]
  public class SourceName : BaseListFilter
  {
    /// <summary>
    /// Gets or sets the Name (bindable).
    /// Syncs contents of Names with a bound element.
    /// Because Name can't be set explicitly.
    /// </summary>
    public string Name
    {
      get { return Names != null && Names.Count > 0 ? Names[0] : null; }
      set
      {
        if (Names == null)
          return;

        Names.Clear();
        Names.Add(value);
      }
    }

    /// <summary>
    /// Full list of source names, allowed.
    /// </summary>
    public List<string> Names { get; set; }


    public SourceName()
    {
      Names = new List<string>();
    }


    /// <summary>
    /// Accepts activity if the name
    /// matches an entry in the Names list.
    /// </summary>
    /// <param name="activity"></param>
    /// <returns></returns>
    public override bool IncludeInList(SocialActivity activity)
    {
      // Check child filters.
      if (!base.IncludeInList(activity))
        return false;

      if (Names != null && Names.Count > 0)
        foreach (string name in Names)
          if (activity.FeedSource.Name == name)
            return true;

      return false;
    }
  }
}
