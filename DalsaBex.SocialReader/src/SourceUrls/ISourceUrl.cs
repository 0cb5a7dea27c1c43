namespace DalsaBex.SocialReader.SourceUrls
{
  /// <summary>
  /// Details how to construct a download URL
  /// for a social network that is indexed
  /// against it's file extension.
  /// </summary>
  public interface ISourceUrl
  {
    /// <summary>
    /// Constructs the download url.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="more">Get older or more recent messages.</param>
    /// <returns></returns>
    string SourceDownloadUrl(SocialSource source, bool more);
  }
}
