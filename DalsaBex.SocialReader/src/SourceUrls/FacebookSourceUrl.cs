/*
 * Builds the Facebook download URL, preferring a stored paging link for the chosen direction.
 */
using System.Windows;


namespace DalsaBex.SocialReader.SourceUrls
{
  public class FacebookSourceUrl : ISourceUrl
  {
    public string SourceDownloadUrl( SocialSource source, bool more )
    {
      var pagingUrl = more ? ReaderSettings.Instance.RetrieveMoreLink( source ) : ReaderSettings.Instance.RetrieveRefreshLink( source );
      // A null or empty stored link falls back to the source's posts feed.
      if ( !string.IsNullOrEmpty( pagingUrl ) )
        return pagingUrl;

      return string.Format( "https://graph.facebook.com/{0}/posts", source.Id );
    }
  }
}
