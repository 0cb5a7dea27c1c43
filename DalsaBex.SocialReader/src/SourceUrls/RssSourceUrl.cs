/*
 * Uses the source Id as the feed address; asking for more yields null.
 */
namespace DalsaBex.SocialReader.SourceUrls
{
	public class RssSourceUrl : ISourceUrl
	{
		public string SourceDownloadUrl(SocialSource source, bool more)
		{
			if (more)
			{
				return null;
			}
			return source.Id;
		}
	}
}
