namespace DalsaBex.SocialReader.Lists.Filters
{
  /// <summary>
  /// A filter for including or
  /// not, social activities.
  /// </summary>
  public interface IListFilter
  {
    bool IncludeInList(SocialActivity activity);
  }
}
