using System.Collections.Generic;
using System.Windows.Markup;


namespace DalsaBex.SocialReader.Lists.Filters
{
  [ContentProperty("Types")]
  public class SourceType : BaseListFilter
  {
    /// <summary>
    /// Gets or sets the Type (bindable).
    /// Syncs contents of Types with a bound element.
    /// Because Type can't be set explicitly.
    /// </summary>
    public string Type
    {
      get { return Types != null && Types.Count > 0 ? Types[0] : null; }
      set
      {
        if (Types == null)
          return;

        Types.Clear();
        Types.Add(value);
      }
    }

    /// <summary>
    /// Full list of source types, allowed.
    /// </summary>
    public List<string> Types { get; set; }


    public SourceType()
    {
      Types = new List<string>();
    }


    /// <summary>
    /// Accepts activity if the type
    /// matches an entry in the Types list.
    /// </summary>
    /// <param name="activity"></param>
    /// <returns></returns>
    public override bool IncludeInList(SocialActivity activity)
    {
      // Check child filters.
      if (!base.IncludeInList(activity))
        return false;

      if (Types != null && Types.Count > 0)
        foreach (var type in Types)
          if (string.Equals(activity.FeedSource.Source.ToString(), type, System.StringComparison.OrdinalIgnoreCase))
            return true;

      return false;
    }
  }
}
